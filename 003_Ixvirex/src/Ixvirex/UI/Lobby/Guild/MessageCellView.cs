/*
 * Shows one chat message as a row in an EnhancedScroller: sender nickname, message text, and a
 * border colour chosen by message type. UpdateData stores the ChatCellData and redraws through
 * RefreshCellView. A click on the callback button shows or hides the row's delete button, and that
 * state is kept in the cell itself, not in the message data.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Chat;

using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class MessageCellView : EnhancedScrollerCellView
    {
        private const string SPAM_FORMAT = "<i><color=#ffffff>(洗頻)</color></i>";

        [SerializeField]
        [Tooltip("開啟選單定位用")]
        private RectTransform m_AnchorPoint;
        [SerializeField]
        private Button m_CallbackButton;
        [SerializeField]
        private RectTransform m_OffsetTarget;
        [SerializeField]
        private ImageEx m_Border;
        [SerializeField]
        private RectTransform m_BorderRectTrans;
        [SerializeField]
        private Vector2 m_DefaultContentPosition = Vector2.zero;
        [SerializeField]
        private Vector2 m_MyContentPosition = Vector2.zero;
        [SerializeField]
        private Vector2 m_DefaultBorderPosition = Vector2.zero;
        [SerializeField]
        private Vector2 m_MyBorderPosition = Vector2.zero;
        /// <summary>
        /// These colours are serialized defaults; values set on the prefab take precedence.
        /// </summary>
        [SerializeField]
        private Color m_MyColor = new Color(0, 0.43f, 0.7f);
        [SerializeField]
        private Color m_SystemColor = new Color(1, 0, 0.47f);
        [SerializeField]
        private Color m_WhisperColor = new Color(1, 0.47f, 0);
        [SerializeField]
        private Color m_TeamColor = new Color(0.39f, 1, 0);
        [SerializeField]
        private Color m_OtherUserColor = new Color(1, 1, 0.5882353f);
        [SerializeField]
        private GameObject m_OperatorHint;
        [SerializeField]
        private Text m_Nickname;
        [SerializeField]
        private Text m_Msg;

        [SerializeField]
        private Button m_DeleteButton;


        private ChatCellData mData;
        private bool mIsUserMenuAvailable;
        /// <summary>
        /// Starts false, so the delete button first appears on the first click. UpdateData and
        /// RefreshCellView leave it unchanged.
        /// </summary>
        private bool buttonStatus;

        private void Awake()
        {
            // Paired with the RemoveListener in OnDestroy.
            m_CallbackButton.onClick.AddListener(OnButton_Click);
        }

        private void OnDestroy()
        {
            m_CallbackButton.onClick.RemoveListener(OnButton_Click);
        }

        public void UpdateData(ChatCellData _data)
        {

            mData = _data;
            // RefreshCellView reads mData without a null check, so data must be stored before a
            // refresh.
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            var debuggerVisibleOn = DebuggerUI.Singleton != null && DebuggerUI.Singleton.SwitchingBtnVisible;

            m_Nickname.text = mData.Sender;
            m_Msg.text = mData.Msg;

            m_Border.color = GetBorderColor(mData);
        }

        private Color GetBorderColor(ChatCellData _data)
        {
            // Public and any unlisted type fall through to the same branch, where the sender
            // decides the colour: own messages get m_MyColor and others m_OtherUserColor. Whispers
            // always get m_WhisperColor regardless of sender.
            switch (_data.MsgType)
            {
                case MessageType.Public:
                default:
                    return _data.IsMe ? m_MyColor : m_OtherUserColor;
                case MessageType.System:
                // System-style notices and team requests share the system colour.
                case MessageType.TeamRequest:
                case MessageType.WhisperWarning:
                case MessageType.LobbyTeamRequest:
                    return m_SystemColor;
                case MessageType.Whisper:
                    return m_WhisperColor;
                case MessageType.Team:
                    return m_TeamColor;
            }
        }

        private void OnButton_Click()
        {
            // Each click flips the state: the first shows the delete button and the second hides
            // it.
            buttonStatus = !buttonStatus;
            m_DeleteButton.gameObject.SetActive(buttonStatus);
        }

    }
}
