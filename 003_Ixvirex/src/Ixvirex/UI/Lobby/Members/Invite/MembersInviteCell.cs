/*
 * Fills one row of the member invite list from a MembersInvitePanel.CellData and reports invite
 * clicks back to the panel. The panel subscribes to CellInviteClicked when it creates the cell. It
 * calls UpdateData whenever the row is reused, which stores the data and redraws the row. Clicking
 * the button hands that stored data back through the callback. The scroller can also call
 * RefreshCellView directly when it refreshes its active cells.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using Ixvirex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members.Invite
{
    public class MembersInviteCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// Set by the owning panel. OnDestroy clears it so a destroyed cell holds no reference to
        /// the handler.
        /// </summary>
        public UnityAction<MembersInvitePanel.CellData> CellInviteClicked;
        [SerializeField]
        protected Button m_InviteButton;

        [SerializeField]
        protected Text m_DistanceTitleText;

        [SerializeField]
        protected Text m_NameText;

        [SerializeField]
        protected Text m_LevelText;

        [SerializeField]
        protected Text m_StrongestRoleText;

        [SerializeField]
        protected Text m_DistanceText;

        [SerializeField]
        protected Text m_InviteText;

        /// <summary>
        /// Holds the panel's CellData reference, not a copy. The panel sets its invited flag and
        /// then refreshes the cells, which is how this button becomes disabled.
        /// </summary>
        MembersInvitePanel.CellData mData;

        void Awake()
        {
            m_InviteButton.onClick.AddListener(CellButton_OnClick);
            m_DistanceText.text = string.Empty;
            m_InviteText.text = Localization.Get("介面文字/邀請");
        }

        void OnDestroy()
        {
            m_InviteButton.onClick.RemoveListener(CellButton_OnClick);
            CellInviteClicked = null;
        }

        /// <summary>
        /// Passes the current mData, which is null if UpdateData has not run yet.
        /// </summary>
        void CellButton_OnClick()
        {
            if (CellInviteClicked != null)
            {
                CellInviteClicked(mData);
            }
        }

        public void UpdateData(MembersInvitePanel.CellData data)
        {
            mData = data;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            if (mData != null)
            {
                // Once invited, the row's button is disabled and its label changes, so the same
                // entry cannot be invited again until the data is replaced.
                if (mData.invited)
                {
                    m_InviteText.text = Localization.Get("介面文字/已發送");
                    m_InviteButton.interactable = false;
                }
                else
                {
                    m_InviteText.text = Localization.Get("介面文字/邀請");
                    m_InviteButton.interactable = true;
                }

                m_DistanceTitleText.text = Localization.Get("介面文字/位置距離");
                m_NameText.text = mData.firendData.Name;
                m_LevelText.text = string.Format("Lv.{0}", mData.firendData.Level);
                m_StrongestRoleText.text = string.Format("{0} {1}", Localization.Get("介面文字/最佳角色"), Localization.GetFormat("角色名稱/{0}", mData.firendData.Role));

                // A distance of zero or below means no location. Under 100 shows "<100m", 100 to
                // 999 shows the metres as they are, and 1000 or more is divided by 1000 and shown
                // with one decimal, so 2500 gives "2.5km".
                if (mData.firendData.Distance > 0)
                {
                    if (mData.firendData.Distance < 100)
                    {
                        m_DistanceText.text = "<100m";
                    }
                    else if (mData.firendData.Distance < 1000)
                    {
                        m_DistanceText.text = string.Format("{0}m", mData.firendData.Distance);
                    }
                    else
                    {
                        m_DistanceText.text = string.Format("{0:.0}km", mData.firendData.Distance / 1000f);
                    }
                }
                else
                {
                    m_DistanceText.text = Localization.Get("介面文字/沒有位置資訊");
                }
            }
            else
            {
                DebugHelper.LogError("MembersInviteCell mData == null");
                m_InviteButton.interactable = false;
                m_InviteText.text = Localization.Get("介面文字/邀請");
                m_DistanceTitleText.text = Localization.Get("介面文字/位置距離");
                m_NameText.text = "---";
                m_LevelText.text = "Lv.---";
                m_StrongestRoleText.text = string.Format("{0}: {1}", Localization.Get("介面文字/最佳角色"), "---");
                m_DistanceText.text = Localization.Get("介面文字/沒有位置資訊");
            }
        }
    }
}
