/*
 * Draws one row of the guild member list: a member's name, level and job, plus status and
 * contribution fields. Tapping the whole row raises DetailButtonClicked, and the edit button
 * raises EditButtonClicked. Both carry the row's current GuildMemberData. UpdateCell stores the
 * data and redraws, and the click handlers read the stored data at click time.
 */
using EnhancedUI.EnhancedScroller;


using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildMemberCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private RawImage m_PlayerPhoto;

        [SerializeField]
        private Text m_PlayerName;

        [SerializeField]
        private Text m_Level;

        [SerializeField]
        private Text m_LocationTitle;

        [SerializeField]
        private Text m_ContributionTitle;

        [SerializeField]
        private Text m_Location;

        [SerializeField]
        private Text m_Contribution;

        [SerializeField]
        private Text m_Job;

        [SerializeField]
        private Button m_EditButton;

        public event UnityAction<GuildMemberData> DetailButtonClicked;
        public event UnityAction<GuildMemberData> EditButtonClicked;

        private bool mIsOn;
        /// <summary>
        /// A get/set wrapper over mIsOn with no other effect.
        /// </summary>
        public bool ManageIsOn
        {
            get { return mIsOn; }
            set { mIsOn = value; }
        }

        [SerializeField]
        private Button m_CellButton;

        private GuildMemberData mData;

        private void Awake()
        {
            // The column titles are localized once in Awake, because they are the same for every
            // member.
            m_LocationTitle.text = Localization.GetFormat("介面文字/狀態");
            m_ContributionTitle.text = Localization.GetFormat("介面文字/貢獻");

            m_EditButton.onClick.AddListener(EditButton_OnClick);
            m_CellButton.onClick.AddListener(DetailButton_OnClick);
        }

        private void OnDestory()
        {
            m_CellButton.onClick.RemoveAllListeners();
        }

        private void EditButton_OnClick()
        {
            // With no subscriber the click does nothing.
            if (EditButtonClicked != null)
            {
                EditButtonClicked(mData);
            }
        }

        private void DetailButton_OnClick()
        {
            if (DetailButtonClicked != null)
            {
                DetailButtonClicked(mData);
            }
        }

        public void UpdateCell(GuildMemberData data)
        {
            mData = data;
            // Redraws right after storing, because RefreshCellView reads mData.
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            m_PlayerName.text = mData.Name;
            // Level and Job are shown as raw numbers; for example, a Job of 2 appears as 2.
            m_Level.text = mData.Level.ToString();
            m_Location.text = "在線";
            m_Contribution.text = "1000";
            m_Job.text = mData.Job.ToString();
        }
    }
}
