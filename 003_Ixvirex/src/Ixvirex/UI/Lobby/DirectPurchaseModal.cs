/*
 * Shows a full-screen purchase dialog for one direct-purchase item and, on confirm, starts the
 * in-app purchase. Show takes the item id from args[0] and looks up the direct-purchase record,
 * then the IAP record by its product id. It fills the name, detail, price, limited-quantity text
 * and icon, and the lobby's current page decides whether the price and confirm button appear.
 * Confirming either refreshes the pay items or initializes the IAP utility. The purchase itself
 * happens in the OnRefreshed callback, which is subscribed in Awake, removed in OnDestroy, and
 * reads the record stored by the latest Show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class DirectPurchaseModal : FullScreenDialog
    {
        #region Fields
        [SerializeField]
        private Text        m_ItemName;
        [SerializeField]
        private Text        m_ItemTip;
        [SerializeField]
        private Text        m_ItemDetail;
        [SerializeField]
        private Text        m_ItemPurchaseInfo;
        [SerializeField]
        private RawImage    m_Icon;
        [SerializeField]
        private Text        m_Price;
        [SerializeField]
        private Image       m_PriceImage;

        /// <summary>
        /// Built in Awake around m_Icon; Show loads the item icon through it.
        /// </summary>
        private IconLoader  mIconLoader;

        /// <summary>
        /// Set by Show and read later by IapUtility_OnRefreshed to get the product id to buy.
        /// </summary>
        private Data_DirectPurchase mDirectPurchaseData;
        private Data_Iap mIapData;
        #endregion Fields

        #region Methods
        protected override void Awake()
        {
            base.Awake();
            mIconLoader = new IconLoader(m_Icon, this, IconLoadPreAction.Default);

            // The static event stays subscribed for the object's lifetime; OnDestroy removes the
            // handler so it does not keep calling into a destroyed modal.
            Ixvirex.Iap.IapUtility.OnRefreshed += IapUtility_OnRefreshed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Ixvirex.Iap.IapUtility.OnRefreshed -= IapUtility_OnRefreshed;
        }

        public override void Show(params object[] args)
        {
            base.Show();
            if(args != null)
            {
                bool isVip = ClientData.Instance.UserData.HasVipCard;
                string itemId = args[0].ToString();
                Data.DirectPurchase.TryGet(itemId, out mDirectPurchaseData);
                // The direct-purchase record's ProductID is the link into the IAP table that
                // supplies the price strings.
                Data.Iap.TryGetByPID(mDirectPurchaseData.ProductID, out mIapData);

                var itemNameKey = string.Format("特權介面/{0}", itemId);
                m_ItemName.text = Localization.Get(itemNameKey);
                var itemDetailKey = string.Format("特權tip/{0}", itemId);
                m_ItemDetail.text = Localization.GetFormat(itemDetailKey);

                // DisplayArea picks the price string: "TW" shows the ntd field, while "EN" and any
                // other value show usd.
                switch (mDirectPurchaseData.DisplayArea)
                {
                    case "TW":
                        m_Price.text = mIapData.ntd;
                        break;
                    case "EN":
                        m_Price.text = mIapData.usd;
                        break;
                    default:
                        m_Price.text = mIapData.usd;
                        break;
                }

                // On the Main lobby page the modal is display-only, so the price, price image and
                // confirm button are hidden.
                if(Ixvirex.Lobby.Instance.currentPage == LobbyPage.Main)
                {
                    m_Price.enabled = false;
                    m_PriceImage.enabled = false;
                    m_ConfirmButton.gameObject.SetActive(false);
                }
                else
                {
                    m_Price.enabled = true;
                    m_PriceImage.enabled = true;
                    m_ConfirmTitle.text = Localization.Get("介面文字/購買");
                    m_ConfirmButton.gameObject.SetActive(true);
                    // A VIP holder's button is disabled when the offered card's validity period is
                    // no longer than the held card's, e.g. offering 30 days against a held 30-day
                    // card gives 30 <= 30.
                    if (isVip)
                    {
                        int remainDay = MyCardValidityPeriod();
                        if(mDirectPurchaseData.ValidityPeriod <= remainDay)
                        {
                            m_ConfirmButton.interactable = false;
                        }
                    }
                    else
                    {
                        m_ConfirmButton.interactable = true;
                    }
                }

                // A second argument counts as the remaining purchase limit only for ItemCategory
                // 2. It becomes 0 when null, and the button is enabled only above zero: 3
                // remaining shows the count and enables the button, 0 disables it.
                if(args.Length>=2 && mDirectPurchaseData.ItemCategory == 2)
                {
                    args[1] = args[1] != null ? args[1] : 0;
                    m_ItemPurchaseInfo.text = string.Format(Localization.Get("商店/限購剩餘數量"), args[1]);
                    // The cast needs args[1] to be a boxed int; any other boxed type throws
                    // InvalidCastException.
                    m_ConfirmButton.interactable = ((int)args[1] > 0) ? true : false;
                }
                else
                {
                    m_ItemPurchaseInfo.text = string.Empty;
                    m_ConfirmButton.interactable = true;
                }

                var iconUrl = string.Format("pic/item/{0}", mDirectPurchaseData.IconPath);
                mIconLoader.Load(iconUrl, string.Empty);
            }
            else
            {
                // With null args nothing is filled in, but the canvas below is still enabled.
                Debug.LogWarningFormat("args is null !");
            }
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
        }

        public override void Hide()
        {
            base.Hide();
        }

        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();
            // VIP holders first get a confirm/cancel hint, and the purchase starts only when that
            // hint closes with the confirm button.
            if (ClientData.Instance.UserData.HasVipCard)
            {
                string title = "提示";
                string content = Localization.GetFormat("直購/介面訊息01");
                HintPanel.Show(title, content, HintPanel.ButtonType.確認_取消, 40);

                HintPanel.Event_OnClosed += (HintPanel.ButtonType button) =>
                {
                    if(button == HintPanel.ButtonType.確認)
                    {
                        StartDirectPurchase();
                    }
                };
            }
            else
            {
                StartDirectPurchase();
            }
        }

        /// <summary>
        /// Returns the validity period of the card the user already holds, found by looking up the
        /// card id in the direct-purchase table, or -1 when there is no VIP card.
        /// </summary>
        private int MyCardValidityPeriod()
        {
            int day = -1;
            if(ClientData.Instance.UserData.HasVipCard)
            {
                string myCard = ClientData.Instance.UserData.vipcard.card;
                Data_DirectPurchase data;
                Data.DirectPurchase.TryGet(myCard, out data);
                day = data.ValidityPeriod;
            }
            return day;
        }

        /// <summary>
        /// Neither branch buys anything directly; the purchase is made in IapUtility_OnRefreshed.
        /// </summary>
        public void StartDirectPurchase()
        {
            if (Ixvirex.Iap.IapUtility.Inited)
            {
                Ixvirex.Iap.IapUtility.IapController.RefreshPayItems();
            }
            else
            {
                Ixvirex.Iap.IapUtility.Initialize();
            }
        }

        private void IapUtility_OnRefreshed(bool _isOk)
        {
            // 當sdk初始化成功，且當前介面為商店介面時，再進入付費流程
            if (_isOk && Ixvirex.Lobby.Instance.currentPage == LobbyPage.Store)
            {
                // Uses the product id of the item from the most recent Show.
                string target_PID = this.mDirectPurchaseData.ProductID;
                Debug.LogWarningFormat("DirBtn OnClick!   PID = {0}", target_PID);
                Ixvirex.Iap.IapUtility.BuyProduct(target_PID);
            }
        }
        #endregion Methods

    }
}
