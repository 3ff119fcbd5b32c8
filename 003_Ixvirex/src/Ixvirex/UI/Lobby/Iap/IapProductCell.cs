/*
 * Shows one product row in the purchase scroller: the localized title, a price or fallback label
 * on the buy button, and an icon loaded by name through an IconLoader. The owning panel calls
 * InitIconLoader and then UpdateData every time the cell is reused. It also listens to
 * CellClicked, which passes the definition currently shown when the buy button is pressed.
 * OnDestroy removes the button listener and all CellClicked subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ixvirex.Iap;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby.Iap
{
    [AddComponentMenu("GunsRush/UI/Lobby/Iap/IapProductCell")]
    public class IapProductCell : EnhancedScrollerCellView
    {
        public event UnityAction<IProductDefinition> CellClicked;
        [SerializeField] private RawImage m_IconImage;
        [SerializeField] private Text m_TitleText;
        [SerializeField] private Text m_BonusText;
        [SerializeField] private Button m_BuyButton;
        [SerializeField] private Text m_BuyButtonText;
        private IProductDefinition mProduct;
        private IconLoader mIconLoader;
        private Data_DirectPurchase mCashItem;

        private void Awake()
        {
            m_BuyButton.onClick.AddListener(CellButton_OnClick);
        }


        private void OnDestroy()
        {
            m_BuyButton.onClick.RemoveListener(CellButton_OnClick);
            // Clearing the event drops the owning panel's handler together with the cell.
            CellClicked = null;
        }

        private void CellButton_OnClick()
        {
            if (CellClicked != null)
                CellClicked(mProduct);
        }

        /// <summary>
        /// Creates the loader only on the first call. A different _mono passed on a later call is
        /// ignored.
        /// </summary>
        public void InitIconLoader(MonoBehaviour _mono)
        {
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_IconImage, _mono, IconLoadPreAction.Default); ;
            }
        }

        public void UpdateData(IProductDefinition product)
        {
            mProduct = product;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            string title = mProduct.Title;
            if (!string.IsNullOrEmpty(title))
            {
                // The lookup key is "iap/" plus the title, for example "iap/Gem100", with the raw
                // title as the second argument.
                m_TitleText.text = Localization.Get(string.Format("iap/{0}", title), title);
            }
            else
            {
                m_TitleText.text = "Unknown";
                DebugHelper.LogErrorFormat("Iap {0} 商品名稱為空", mProduct.ProductId);
            }

            m_BuyButtonText.text = GetBuyButtonText();
            // The icon path is "pic/iap/" plus Icon. InitIconLoader must have run before this
            // point.
            string clipName = string.Format("pic/iap/{0}", mProduct.Icon);
            mIconLoader.Load(clipName);

            // The bonus line is cleared for every product.
            m_BonusText.text = string.Empty;
        }

        private string GetBuyButtonText()
        {
            // When neither USD nor LocalPrice is set, the button shows a localized top-up label
            // instead of a price.
            if (string.IsNullOrEmpty(mProduct.USD) && string.IsNullOrEmpty(mProduct.LocalPrice))
            {
                return Localization.Get("介面文字/前往儲值");
            }
            return GetPriceTxt_AN();
        }

        private string GetPriceTxt_IOS()
        {
            return mProduct.LocalPrice;
        }
   
        private string GetPriceTxt_AN()
        {
            // The local price is used only when it is set and the system language contains "zh".
            // For example, LocalPrice "30" on a Chinese system gives "NTD 30". On an English
            // system the text is "USD " plus USD, even if LocalPrice is set.
            bool useLocal = !string.IsNullOrEmpty(mProduct.LocalPrice);
            // 繁體中文的系統語言
            if (useLocal && Platform.getSystemLanguage().Contains("zh"))
            {
                return string.Format("NTD {0}", mProduct.LocalPrice);
            }
            return string.Format("USD {0}", mProduct.USD);
        }
        /// <summary>
        /// 檢查此商品是否為 Cash Item
        /// </summary>
        /// <returns></returns>
        private bool CheckCashItem()
        {
            if (!Data.DirectPurchase.TryGetByPID(mProduct.ProductId, out mCashItem) && mCashItem == null)
            {
                return false;
            }
            return true;
        }

        private void CheckVIPCard()
        {
            if (ClientData.Instance.UserData.HasVipCard)
            {
                string VipCardItem = ClientData.Instance.UserData.vipcard.card;
                Data.DirectPurchase.TryGet(VipCardItem, out Data_DirectPurchase _VipCardItem);

                if (_VipCardItem.ValidityPeriod < mCashItem.ValidityPeriod)
                {
                    m_BuyButton.interactable = true;
                }
                else
                {
                    m_BuyButton.interactable = false;
                }
            }
        }
    }
}
