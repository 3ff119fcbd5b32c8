/*
 * One scroller row showing up to three payment-method buttons. UpdateData stores the three codes,
 * converting each to its group code when the SIM qualifies, and RefreshCellView draws them. A
 * click reports the stored code, which may be a group code, through CellClicked, which the panel
 * sets when it creates the cell. Code 0 marks an empty slot and hides its button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Iap
{
    [AddComponentMenu("GunsRush/UI/Lobby/Iap/IapMethodCell")]
    public class IapMethodCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// Public delegate field set by the panel when the cell is instantiated; it receives the
        /// slot's stored method code.
        /// </summary>
        public UnityAction<int> CellClicked;

        [SerializeField]
        private CellView m_LeftCell;

        [SerializeField]
        private CellView m_CenterCell;

        [SerializeField]
        private CellView m_RightCell;

        private int mLeftMethod;
        private int mCenterMethod;
        private int mRightMethod;

        private void Awake()
        {
            // Listeners are added once per instance; a recycled cell only changes its stored codes
            // through UpdateData.
            this.m_LeftCell.button.onClick.AddListener(this.LeftCellButton_OnClick);
            this.m_CenterCell.button.onClick.AddListener(this.CenterCellButton_OnClick);
            this.m_RightCell.button.onClick.AddListener(this.RightCellButton_OnClick);
        }

        private void OnDestroy()
        {
            this.m_LeftCell.button.onClick.RemoveListener(this.LeftCellButton_OnClick);
            this.m_CenterCell.button.onClick.RemoveListener(this.CenterCellButton_OnClick);
            this.m_RightCell.button.onClick.RemoveListener(this.RightCellButton_OnClick);

            // Dropping the delegate releases the panel's handler when the cell is destroyed.
            this.CellClicked = null;
        }

        private void LeftCellButton_OnClick()
        {
            if (CellClicked != null)
            {
                CellClicked(this.mLeftMethod);
            }
        }

        private void CenterCellButton_OnClick()
        {
            if (CellClicked != null)
            {
                CellClicked(this.mCenterMethod);
            }
        }

        private void RightCellButton_OnClick()
        {
            if (CellClicked != null)
            {
                CellClicked(this.mRightMethod);
            }
        }

        public void UpdateData(int left, int center, int right)
        {
            this.mLeftMethod = this.GroupMethod(left);
            this.mCenterMethod = this.GroupMethod(center);
            this.mRightMethod = this.GroupMethod(right);

            this.RefreshCellView();
        }

        /// <summary>
        /// With a qualifying SIM, 96 becomes -200 and 0 stays 0, so empty slots keep hiding.
        /// </summary>
        private int GroupMethod(int method)
        {
            if (!IapHelper.UseGroupButton())
                return method;

            return IapHelper.GetGroup(method);
        }

        public override void RefreshCellView()
        {
            this.m_LeftCell.Refresh(mLeftMethod);
            this.m_CenterCell.Refresh(mCenterMethod);
            this.m_RightCell.Refresh(mRightMethod);
        }

        [System.Serializable]
        private class CellView
        {
            public Button button;
            public Image icon;
            public Text name;

            /// <summary>
            /// Code 0 hides the button. Any other code shows its icon and name, and an unnamed code
            /// such as 999 shows the text "999".
            /// </summary>
            public void Refresh(int method)
            {
                if (method == 0)
                {
                    this.button.gameObject.SetActive(false);
                }
                else
                {
                    this.button.gameObject.SetActive(true);
                    this.icon.sprite = IapHelper.GetPaymentMethodSprite(method);
                    this.name.text = IapHelper.GetPaymentMethodName(method);

                    if (string.IsNullOrEmpty(this.name.text))
                        this.name.text = method.ToString();
                }
            }
        }
    }
}
