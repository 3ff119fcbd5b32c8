/*
 * Shows a friend row in the chat friend list, with an online or offline icon and the friend's
 * name. Tapping the row passes the name to ChatEventDispatcher.SetWhisper, and ChatProgressor
 * listens on that dispatcher's Event_SetWhisper to switch into whisper mode.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Chat
{
    /// <summary>   Friend cell 的腳本, 好友列表使用 </summary>
    public class ChatFriendCellView : EnhancedScrollerCellView
    {
        private const string ICON_ONLINE = "pic_online";
        private const string ICON_OFFLINE = "pic_offline";

        [SerializeField]
        private Image m_Icon;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Button m_Button;

        private FriendData mData;
        

        /// <summary>
        /// The listener is added once per instance and removed in OnDestroy, so a reused cell keeps
        /// a single handler.
        /// </summary>
        private void Awake()
        {
            m_Button.onClick.AddListener(OnButtonClick);
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButtonClick);
        }

        /// <summary>   Updates the data. </summary>
        /// <param name="_data">    The data. </param>
        public void UpdateData(FriendData _data)
        {
            mData = _data;
            RefreshCellView();
        }

        /// <summary>
        /// Needs UpdateData to run first, because mData is null until then.
        /// </summary>
        public override void RefreshCellView()
        {
            string icon = mData.IsOnline ? ICON_ONLINE : ICON_OFFLINE;
            m_Icon.sprite = SpriteSheet.GetSprite(icon);
            m_Title.text = mData.Name;
        }

        /// <summary>   Callback, called when the button click. </summary>
        private void OnButtonClick()
        {
            ChatEventDispatcher.SetWhisper(mData.Name);
        }
    }
}
