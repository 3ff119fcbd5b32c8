/*
 * Draws one row of the application list, with an applicant's name and level. It forwards the row's
 * agree, disagree and detail clicks as events that carry the row's current ApplyMemberData.
 * UpdateCell stores the data and redraws. The click handlers read the stored data at click time,
 * so a recycled cell reports whichever applicant it was last given. Awake adds the button
 * listeners. OnDestroy removes them and clears every event subscriber.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.LobbyUI;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class ApplyInfoCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private Image m_PlayerPhoto;

        [SerializeField]
        private Text m_NameText;

        [SerializeField]
        private Text m_LevelText;

        [SerializeField]
        private Text m_BestRoleText;

        [SerializeField]
        private Text m_OtherInfoText;

        [SerializeField]
        private Button m_DisagreeButton;

        [SerializeField]
        private Button m_AgreeButton;

        [SerializeField]
        private Text m_AgreeButtonText;

        [SerializeField]
        private Button m_DetailButton;

        public event UnityAction<ApplyMemberData> AgreeButtonClicked;
        public event UnityAction<ApplyMemberData> DisagreeButtonClicked;
        public event UnityAction<ApplyMemberData> DetailButtonClicked;

        /// <summary>
        /// Set by UpdateCell. Before the first update it is null, and a click would pass null to
        /// subscribers.
        /// </summary>
        private ApplyMemberData mData;

        private void Awake()
        {
            m_AgreeButton.onClick.AddListener(AgreeButton_OnClick);
            m_DisagreeButton.onClick.AddListener(DisagreeButton_OnClick);
            m_DetailButton.onClick.AddListener(DetailButton_OnClick);

            // The button label is localized once in Awake, because it is the same for every
            // applicant.
            m_AgreeButtonText.text = Localization.Get("介面文字/同意");
        }

        private void OnDestroy()
        {
            m_AgreeButton.onClick.RemoveListener(AgreeButton_OnClick);
            m_DisagreeButton.onClick.RemoveListener(DisagreeButton_OnClick);
            m_DetailButton.onClick.RemoveListener(DetailButton_OnClick);

            // Clearing the subscribers drops the owning panel's handlers together with this cell.
            AgreeButtonClicked = null;
            DisagreeButtonClicked = null;
            DetailButtonClicked = null;
        }

        private void AgreeButton_OnClick()
        {
            // With no subscriber the click is only logged.
            if (AgreeButtonClicked != null)
            {
                AgreeButtonClicked(mData);
            }

            Debug.LogWarning("agreeBtn onclick");
        }

        private void DisagreeButton_OnClick()
        {
            if (DisagreeButtonClicked != null)
            {
                DisagreeButtonClicked(mData);
            }

            Debug.LogWarning("disagreeBtn onclick");
        }

        private void DetailButton_OnClick()
        {
            if (DetailButtonClicked != null)
            {
                DetailButtonClicked(mData);
            }

            Debug.LogWarning("detailBtn onclick");
        }

        public void UpdateCell(ApplyMemberData data)
        {
            mData = data;
            // Store first, then redraw, because RefreshCellView reads mData.
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            m_NameText.text = mData.Name;
            // A level of 12 shows as Lv.12.
            m_LevelText.text = string.Format("Lv.{0}", mData.Level);
        }
    }
}
