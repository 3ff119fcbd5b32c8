/*
 * Extends the lobby member cell for battle team selection: after the base refresh it updates a
 * free-trial badge and then a chosen marker from the cell's mData.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.Members;

namespace Ixvirex
{
    public class BattleMemberCell : MemberCell
    {
        [SerializeField]
        protected GameObject m_TrialObject;
        [SerializeField]
        protected Text m_TrialText;
        [SerializeField]
        protected Image m_ChosenImage;

        public override void RefreshCellView()
        {
            base.RefreshCellView();

            SetFreeImage();
            SetChosenImage();
        }

        private void SetFreeImage()
        {
            // Prefabs without a trial object skip the badge, and m_TrialText is only touched when
            // that object exists.
            if (m_TrialObject == null)
            {
                return;
            }

            if (mData.role != null && mData.role.HasTrialData)
            {
                m_TrialObject.SetActive(true);
                m_TrialText.text = Localization.Get("介面文字/免費試玩", "免費試玩");
            }
            else
            {
                m_TrialObject.SetActive(false);
            }
        }

        private void SetChosenImage()
        {
            // When the duplicated_role_in_team toggle is reported on, the chosen marker is left as
            // it is.
            if (ClientData.Instance.IsToggle(ServerToggleType.duplicated_role_in_team.ToString(), true))
            {
                return;
            }

            if (mData.role == null)
            {
                return;
            }

            // A selected cell hides the marker. Otherwise the marker mirrors IsChosen, but a
            // locked cell keeps whatever state the marker already had.
            if (mData.selected)
            {
                m_ChosenImage.enabled = false;
                return;
            }

            if (!mData.IsLock)
            {
                m_ChosenImage.enabled = mData.IsChosen;
            }
        }
    }
}
