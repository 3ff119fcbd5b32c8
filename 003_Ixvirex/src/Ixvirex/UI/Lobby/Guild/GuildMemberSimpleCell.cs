/*
 * Displays one member row in GuildDetailPanel's list. UpdateData stores the GuildMemberData and
 * refreshes the name and level texts; a null member logs an error and shows dashes instead. The
 * detail button raises a parameterless event. The photo and job fields are not written here.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Guild;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildMemberSimpleCell : EnhancedScrollerCellView
    {
        [SerializeField]
        protected RawImage m_playerPhoto;
        [SerializeField]
        protected Text m_NameText;
        [SerializeField]
        protected Text m_LevelText;
        [SerializeField]
        protected Text m_JobText;
        [SerializeField]
        protected RawImage m_JobIcon;
        [SerializeField]
        protected Button m_DetailButton;

        GuildMemberData mData;

        public event UnityAction DetailButtonClicked;

        void Awake()
        {
            m_DetailButton.onClick.AddListener(DetailButton_Onclick);
        }

        void OnDestroy()
        {
            m_DetailButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The event carries no member data, so a listener cannot tell which row was clicked.
        /// </summary>
        public void DetailButton_Onclick()
        {
            if (DetailButtonClicked != null)
            {
                DetailButtonClicked();
            }
        }

        public void UpdateData(GuildMemberData data)
        {
            mData = data;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // The recycled cell always overwrites both texts, so old values from a previous member
            // never remain.
            if (mData != null)
            {
                m_NameText.text = mData.Name;
                m_LevelText.text = string.Format("Lv.{0}", mData.Level);
            }
            else
            {
                DebugHelper.LogError("MembersInviteCell mData == null");
                m_NameText.text = "---";
                m_LevelText.text = "Lv.---";
            }
        }
    }
}
