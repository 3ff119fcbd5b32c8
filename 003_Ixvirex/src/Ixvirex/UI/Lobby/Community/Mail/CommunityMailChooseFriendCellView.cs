/*
 * A scroller row showing a friend's level and name with a choose button; UpdateData stores the
 * friend and redraws, and pressing the button passes that friend to ClickCallback.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex;

namespace Ixvirex.UI.Lobby.Community.Mail
{
    public class CommunityMailChooseFriendCellView : EnhancedScrollerCellView
    {
        public Action<FriendData> ClickCallback;

        [SerializeField] private Button m_Button;
        [SerializeField] private Text m_Level;
        [SerializeField] private Text m_Nickname;
        [SerializeField] private Text m_ButtonTitle;

        private FriendData mData;

        void Awake()
        {
            // Added in Awake and removed in OnDestroy, so each instance holds exactly one listener
            // for its lifetime.
            m_Button.onClick.AddListener(OnClick_Choose);
        }

        void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnClick_Choose);
        }

        public void UpdateData(FriendData _data)
        {
            mData = _data;
            RefreshCellView();
        }

        /// <summary>
        /// Expects mData to be set by UpdateData first.
        /// </summary>
        public override void RefreshCellView()
        {
            m_ButtonTitle.text = Localization.Get("介面文字/選擇同盟");
            m_Level.text = string.Format("Lv.{0}", mData.Level);
            m_Nickname.text = mData.Name;
        }

        private void OnClick_Choose()
        {
            // Does nothing until both a callback and data are set.
            if (ClickCallback != null && mData != null)
                ClickCallback(mData);
        }
    }
}
