/*
 * Shows one scroller row holding two weapon-parameter entries side by side, and passes a click on
 * either half to listeners as that half's CellData. The owning panel calls SetCellIconLoader and
 * then UpdateData. UpdateData stores the pair and calls RefreshCellView, which redraws each half.
 * A null entry hides that half's button, so the last row of an odd-sized list shows only its left
 * half.
 */
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponParametersCell")]
    public class MembersWeaponParametersCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// Cleared in OnDestroy, so no handler stays attached to a destroyed row.
        /// </summary>
        public event UnityAction<MembersWeaponParametersUpgradePanel.CellData> CellClicked;

        /// <summary>
        /// One half of the row. It is serializable so its UI references can be assigned in the
        /// inspector on the owning cell.
        /// </summary>
        [Serializable]
        private class ParameterCell
        {
            public Button button;
            public RawImage icon;

            public Text name;

            public Image upgrade;
            public Image selected;

            public MembersWeaponParametersUpgradePanel.CellData data;

            private IconLoader mIconLoader;

            /// <summary>
            /// Creates the loader only once, and later calls keep the first MonoBehaviour. This
            /// makes the call from every GetCellView cheap.
            /// </summary>
            public void InitIconLoader(MonoBehaviour _mono)
            {
                if (mIconLoader == null)
                {
                    mIconLoader = new IconLoader(icon, _mono, IconLoadPreAction.Default);
                }
            }

            /// <summary>
            /// A plain method on a non-MonoBehaviour class, run only from RefreshCellView, that
            /// redraws this half from data.
            /// </summary>
            public void Update()
            {
                if (data == null)
                {
                    button.gameObject.SetActive(false);
                    return;
                }
                button.gameObject.SetActive(true);
                button.enabled = true;
                // The upgrade marker shows only when a next-level requirement exists and owned
                // reaches its Count. With owned 5 and Count 5 it shows; with requirement null it
                // is hidden.
                upgrade.enabled = (data.requirement != null && data.owned >= data.requirement.Count);

                if (data.selected)
                {
                    selected.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                    selected.sprite = global::SpriteSheet.GetSprite("pic_white_on");
                    selected.color = Color.white;
                }
                else
                {
                    selected.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                    selected.sprite = global::SpriteSheet.GetSprite("empty");
                    selected.color = Color.gray;
                }

                // Before InitIconLoader has run no icon is loaded, so the RawImage keeps whatever
                // texture it already had.
                if (mIconLoader != null)
                {
                    string icon_path = string.Format("pic/material/{0}", WeaponItem.GetParameterIconName(data.ParamName));
                    mIconLoader.Load(icon_path, string.Empty);
                }

                SetParameterTitleText();
            }

            private void SetParameterTitleText()
            {
                if (data == null)
                {
                    name.text = string.Empty;
                    return;
                }
                name.text = WeaponItem.GetWeaponParameterText(data.WeaponType, data.ParamName);
            }
        }

        [SerializeField]
        private ParameterCell m_LeftCell;
        [SerializeField]
        private ParameterCell m_RightCell;

        /// <summary>
        /// One listener per half, so each click reports the data of the half that was pressed.
        /// </summary>
        private void Awake()
        {
            m_LeftCell.button.onClick.AddListener(LeftCellButton_OnClick);
            m_RightCell.button.onClick.AddListener(RightCellButton_OnClick);
        }

        private void OnDestroy()
        {
            m_LeftCell.button.onClick.RemoveListener(LeftCellButton_OnClick);
            m_RightCell.button.onClick.RemoveListener(RightCellButton_OnClick);
            CellClicked = null;
        }

        private void LeftCellButton_OnClick()
        {
            if (CellClicked != null) CellClicked(m_LeftCell.data);
        }

        private void RightCellButton_OnClick()
        {
            if (CellClicked != null) CellClicked(m_RightCell.data);
        }

        /// <summary>
        /// Either argument may be null; Update then hides that half.
        /// </summary>
        public void UpdateData(MembersWeaponParametersUpgradePanel.CellData left, MembersWeaponParametersUpgradePanel.CellData right)
        {
            m_LeftCell.data = left;
            m_RightCell.data = right;
            RefreshCellView();
        }

        public void SetCellIconLoader(MonoBehaviour _mono)
        {
            m_LeftCell.InitIconLoader(_mono);
            m_RightCell.InitIconLoader(_mono);
        }

        public override void RefreshCellView()
        {
            m_LeftCell.Update();
            m_RightCell.Update();
        }
    }
}
