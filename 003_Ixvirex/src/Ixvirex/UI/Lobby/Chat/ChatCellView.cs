/*
 * Draws one chat message inside an EnhancedScroller list. UpdateData stores a ChatCellData, and
 * RefreshCellView derives every visual from it: title text, rich-text rules, border color and
 * flip, own-versus-other layout, and the operator hint. Both layout branches set the same fields,
 * so a refreshed view keeps no state from a previous message. A click runs the message's callback.
 * For other users' public, whisper or team messages, the click also asks ChatEventDispatcher to
 * open a user menu anchored at m_AnchorPoint.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChatCellView : EnhancedScrollerCellView
    {
        /// <summary>
        /// Appended to a public message's title only in debug mode and only when the message is
        /// flagged as spam.
        /// </summary>
        private const string SPAM_FORMAT = "<i><color=#ffffff>(洗頻)</color></i>";
        
        [Tooltip("開啟選單定位用")]
        [SerializeField]
        private RectTransform m_AnchorPoint;

        [SerializeField]
        private Vector2 m_DefaultContentPosition = Vector2.zero;
        
        [SerializeField]
        private Vector2 m_MyContentPosition = Vector2.zero;
        
        [SerializeField]
        private Button m_CallbackButton;
        
        [SerializeField]
        private RectTransform m_OffsetTarget;

        [SerializeField]
        private ImageEx m_Border;
        
        [SerializeField]
        private RectTransform m_BorderRectTrans;
        
        [SerializeField]
        private GameObject m_OperatorHint;

        [SerializeField]
        private Vector2 m_DefaultBorderPosition = Vector2.zero;
        
        [SerializeField]
        private Vector2 m_MyBorderPosition = Vector2.zero;
        
        [SerializeField]
        private Color m_MyColor = new Color(0f, 0.43f, 0.7f);
        
        [SerializeField]
        private Color m_SystemColor = new Color(1f, 0f, 0.47f);
        
        [SerializeField]
        private Color m_WhisperColor = new Color(1f, 0.47f, 0f);
        
        [SerializeField]
        private Color m_TeamColor = new Color(0.39f, 1f, 0f);
        
        [SerializeField]
        private Color m_OtherUserColor = new Color(0.47f, 0.47f, 0.47f);
        
        [SerializeField]
        private Text m_Nickname;
        
        [SerializeField]
        private Text m_Msg;
        
        private ChatCellData mData;
        
        /// <summary>
        /// Cached at refresh time so the click handler uses the same decision that set the hint and
        /// the button state.
        /// </summary>
        private bool mIsUserMenuAvailable;
        
        private void Awake()
        {
            m_CallbackButton.onClick.AddListener(OnButton_Click);
        }
        
        private void OnDestroy()
        {
            m_CallbackButton.onClick.RemoveListener(OnButton_Click);
        }
        
        public void UpdateData(ChatCellData _data)
        {
            mData = _data;
            RefreshCellView();
        }
        
        public override void RefreshCellView()
        {
            // Debug mode needs the debugger UI to exist with its switching button visible. It also
            // turns on rich text for the nickname, so the spam markup renders instead of showing
            // as raw tags.
            bool isDebug = DebuggerUI.Singleton != null && DebuggerUI.Singleton.SwitchingBtnVisible;
            
            mIsUserMenuAvailable = IsUserMenuAvailable(mData);
            m_Nickname.supportRichText = isDebug;
            m_Nickname.text = GetTitleInfo(mData, isDebug);
            // Rich text is enabled only for system-style types, so markup inside player-typed text
            // is displayed as typed.
            m_Msg.supportRichText = GetMsgRichTextSupport(mData.MsgType);
            m_Msg.text = mData.Msg;            
            m_OperatorHint.SetActive(mIsUserMenuAvailable);
            m_Border.color = GetBorderColor(mData);
            
            // Own messages use an unflipped border at the "my" positions; everyone else's use a
            // horizontally flipped border at the default positions.
            if (mData.IsMe)
            {
                m_Border.flipType = ImageEx.FlipType.None;
                m_BorderRectTrans.anchoredPosition = m_MyBorderPosition;
                m_OffsetTarget.anchoredPosition = m_MyContentPosition;
            }
            else
            {
                m_Border.flipType = ImageEx.FlipType.Horizontal;
                m_BorderRectTrans.anchoredPosition = m_DefaultBorderPosition;
                m_OffsetTarget.anchoredPosition = m_DefaultContentPosition;
            }
            
            // With no callback and no user menu, the button is disabled and clicks do nothing.
            m_CallbackButton.enabled = mData.Callback != null || mIsUserMenuAvailable;            
        }
        
        /// <summary>
        /// True only for another user's Public, Whisper or Team message; own messages and every
        /// other type return false.
        /// </summary>
        private bool IsUserMenuAvailable(ChatCellData _data)
        {
            switch (_data.MsgType)
            {
                case MessageType.Public:
                case MessageType.Whisper:
                case MessageType.Team:
                    return !_data.IsMe;
            }
            
            return false;
        }
        
        /// <summary>
        /// For a whisper, the local user's own message shows the recipient and any other shows the
        /// sender, each through a localized format. System and WhisperWarning show the sender
        /// without a time, and unlisted types give an empty title.
        /// </summary>
        private string GetTitleInfo(ChatCellData _data, bool _isDebug)
        {
            switch (_data.MsgType)
            {
                case MessageType.Public:
                    if (_isDebug && _data.IsSpam)
                    {
                        return $"{_data.Sender} {GetTime(_data.Time)} {SPAM_FORMAT}";
                    }
                    return $"{_data.Sender} {GetTime(_data.Time)}";
                case MessageType.Whisper:
                    if (_data.IsMe)
                    {
                        return $"{string.Format(Localization.Get("聊天/密語1"), _data.To)} {GetTime(_data.Time)}";
                    }
                    return $"{string.Format(Localization.Get("聊天/密語2"), _data.Sender)} {GetTime(_data.Time)}";
                case MessageType.TeamRequest:
                case MessageType.Team:
                case MessageType.LobbyTeamRequest:
                    return $"{_data.Sender} {GetTime(_data.Time)}";
                case MessageType.System:
                case MessageType.WhisperWarning:
                    return _data.Sender;
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// Formats the converted time as 24-hour hours, minutes and seconds in parentheses, such as
        /// "(14:05:09)".
        /// </summary>
        private string GetTime(long _time)
        {
            return $"({TimeTool.ConvertToDateTime(_time, false).ToString("HH:mm:ss")})";
        }
        
        /// <summary>
        /// Public and any unlisted type pick between the own and other-user colors by IsMe. All
        /// four system-style types share the system color.
        /// </summary>
        private Color GetBorderColor(ChatCellData _data)
        {
            switch (_data.MsgType)
            {
                case MessageType.Public:
                default :
                    if (_data.IsMe)
                    {
                        return m_MyColor;
                    }
                    return m_OtherUserColor;
                case MessageType.System:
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
        
        /// <summary>
        /// Types not listed fall to the default and get no rich text.
        /// </summary>
        private bool GetMsgRichTextSupport(MessageType _type)
        {
            switch (_type)
            {
                case MessageType.System:
                case MessageType.TeamRequest:
                case MessageType.WhisperWarning:
                case MessageType.LobbyTeamRequest:
                    return true;
                case MessageType.Public:
                default:
                    return false;
            }
        }
        
        /// <summary>
        /// The callback runs first and the user menu opens after it, so a single click can do both.
        /// </summary>
        private void OnButton_Click()
        {
            if (mData == null)
            {
                return;
            }

            CallbackModel.ExcuteCallback(mData.Callback);
            
            if (mIsUserMenuAvailable)
            {
                ChatEventDispatcher.SetUserMenu(mData.Sender, m_AnchorPoint);
            }
        }
    }
}
