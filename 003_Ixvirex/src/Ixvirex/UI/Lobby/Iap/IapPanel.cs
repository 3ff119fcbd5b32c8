/*
 * Drives the lobby purchase page. Show refreshes the store through IapUtility, or initializes it
 * first, and a successful refresh opens payment-method selection. The method panel's PanelHidden
 * result feeds RebuildProducts. It fills mProducts with the open products of the chosen scheme and
 * currency type, sorts them by Order and reloads the scroller, whose cells send clicks back for
 * buying. The back key and the dropdown both return to method selection, or leave the page when
 * only one scheme exists. IapUtility subscriptions last from Awake to OnDestroy, and the
 * PanelHidden subscription lasts from Show to Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ixvirex.Iap;

namespace Ixvirex.UI.Lobby.Iap
{
    public class IapPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private IapMethodSelectPanel m_MethodSelectPanel;
        [SerializeField] private EnhancedScroller m_ProductScroller;
        [SerializeField] private Text m_DropdownText;
        [SerializeField] private Button m_DropdownButton;
        [SerializeField] private GameObject m_MethodSelectionDropdownRoot;
        [SerializeField] private IapProductCell m_CellPrefab;
        [SerializeField] private Text m_ActivityTitle;
        /// <summary>
        /// The scroller's rows. GetNumberOfCells and GetCellView index into this list, so change it
        /// only just before ReloadData.
        /// </summary>
        private readonly List<IProductDefinition> mProducts = new List<IProductDefinition>();
        /// <summary>
        /// -1 means no method is chosen yet. RebuildProducts treats a negative selection as a
        /// cancel against this value.
        /// </summary>
        private int mCurrentMethod;
        /// <summary>
        /// Currency type filter taken from Show's first argument. If no argument is passed, the
        /// value from the previous Show stays.
        /// </summary>
        private int mType;

        /// <summary>
        /// Requires IapUtility to be initialized. With exactly one scheme, method selection is
        /// skipped and the back key leaves the page.
        /// </summary>
        private bool mOnlyOnePayMethodMode { get { return IapUtility.IapController.PayItemSetting.MethodList.Count == 1; } }
        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            m_DropdownButton.onClick.AddListener(DropdownButton_OnClick);
            m_ProductScroller.Delegate = this;

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();

            // The method dropdown is hidden while ClientData.ReviewFlag is set.
            m_MethodSelectionDropdownRoot.gameObject.SetActive(!ClientData.ReviewFlag);
            // Subscribed in Awake, so callbacks arrive even while the page is hidden. Each one is
            // removed in OnDestroy so the static events stop holding a reference to a destroyed
            // panel.
            IapUtility.OnInitialized += IapUtility_OnInitialized;
            IapUtility.OnInitializeFailed += IapUtility_OnInitializeFailed;
            IapUtility.OnPurchaseFailed += IapUtility_OnPurchaseFailed;
            IapUtility.ProcessPurchase += IapUtility_ProcessPurchase;
            IapUtility.OnRefreshed += IapUtility_OnRefreshed;
            IapUtility.OnPurchaseSuccess += IapUtility_OnPurchaseSuccess;
        }

        protected override void OnDestroy()
        {
            m_DropdownButton.onClick.RemoveListener(DropdownButton_OnClick);
            IapUtility.OnInitialized -= IapUtility_OnInitialized;
            IapUtility.OnInitializeFailed -= IapUtility_OnInitializeFailed;
            IapUtility.OnPurchaseFailed -= IapUtility_OnPurchaseFailed;
            IapUtility.ProcessPurchase -= IapUtility_ProcessPurchase;
            IapUtility.OnRefreshed -= IapUtility_OnRefreshed;
            IapUtility.OnPurchaseSuccess -= IapUtility_OnPurchaseSuccess;
        }

        private void OnApplicationPause(bool paused)
        {
            if (IapUtility.Inited)
                IapUtility.IapController.HandleAppPause(paused);
        }

        private void OnApplicationQuit()
        {
            if (IapUtility.Inited)
                IapUtility.IapController.HandleAppQuit();
        }

        public override void Show(params object[] args)
        {
            try
            {
                // Reset on every Show, so the first method picked afterwards always counts as a
                // change and rebuilds the rows.
                mCurrentMethod = -1;
                if (args != null && args.Length > 0)
                    mType = (int)args[0];
                // Paired with the removal in Hide. Each Show without a matching Hide adds one more
                // call to RebuildProducts per selection.
                m_MethodSelectPanel.PanelHidden += RebuildProducts;
                // Once the controller raises OnInitialized, IapUtility_OnInitialized asks for a
                // refresh, so both branches end in IapUtility_OnRefreshed.
                if (IapUtility.Inited)
                {
                    IapUtility.IapController.RefreshPayItems();
                }
                else
                {
                    IapUtility.Initialize();
                }

                mProducts.Clear();
                m_ProductScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
                m_ProductScroller.ReloadData();
                mShowTweener.Show();
                GoogleAnalyticsHelper.LogScreen("儲值畫面", String.Empty);

                // The double-prize title appears only while ClientData's once-only flag is set.
                // IapUtility_OnPurchaseSuccess hides it again.
                if (ClientData.Instance.IsBillDoublePrizeOnce && m_ActivityTitle != null)
                {
                    m_ActivityTitle.gameObject.SetActive(true);
                    m_ActivityTitle.text = Localization.Get("iap/首儲獲得雙倍鑽石");
                }
            }
            catch (Exception exc)
            {
                DebugHelper.LogException(exc);
            }
        }

        public override void Hide()
        {
            m_MethodSelectPanel.PanelHidden -= RebuildProducts;
            // Removes the back handler that RebuildProducts may have registered.
            GlobalBack.RemoveListener(OnBackInProductList);
            mShowTweener.Hide();
        }

        #region IapUtility callbacks

        private void IapUtility_OnInitialized(string _msg)
        {
            DebugHelper.LogFormat("IapUtility.Initialized : {0}", _msg);
            // Chains initialization into a refresh, so the page reaches OnRefreshed whichever
            // branch Show took.
            IapUtility.IapController.RefreshPayItems();
        }

        private void IapUtility_OnInitializeFailed(string _msg)
        {
            DebugHelper.LogErrorFormat("IapUtility.OnInitializeFailed : {0}", _msg);
        }

        private void IapUtility_ProcessPurchase(string _msg)
        {
            DebugHelper.LogFormat("IapUtility.ProcessPurchase : {0}", _msg);
        }

        private void IapUtility_OnPurchaseFailed(string _msg)
        {
            DebugHelper.LogErrorFormat("IapUtility.OnPurchaseFailed : {0}", _msg);
        }

        private void IapUtility_OnRefreshed(bool _isOk)
        {
            // Method selection opens only if the lobby is still on the Iap page. A failure, or a
            // success after the page was left, sends the lobby to Main.
            if (_isOk && Ixvirex.Lobby.Instance.currentPage == LobbyPage.Iap)
                ShowMethodSelect();
            else
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main); //這裡不應該再顯示錯誤訊息，因為 IapController 已顯示
        }

        private void IapUtility_OnPurchaseSuccess()
        {
            // Any successful purchase ends the once-only double-prize offer.
            ClientData.Instance.IsBillDoublePrizeOnce = false;
            if (m_ActivityTitle != null)
            {
                m_ActivityTitle.gameObject.SetActive(false);
            }
        }
        #endregion /IapUtility callbacks

        #region IEnhancedScrollerDelegate

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mProducts.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row gets the same fixed height of 288.
            return 288f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Recycled cells keep their icon loader, because InitIconLoader creates one only the
            // first time.
            IapProductCell cell = scroller.GetCellView(m_CellPrefab) as IapProductCell;
            cell.InitIconLoader(this);
            cell.UpdateData(mProducts[dataIndex]);
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            IapProductCell cell = Instantiate(prefab).GetComponent<IapProductCell>();
            // Attached once per new instance, not on each reuse, so a recycled cell still fires
            // one purchase per click.
            cell.CellClicked += CellButton_OnClick;
            return cell;
        }
        #endregion

        private void CellButton_OnClick(IProductDefinition product)
        {
            if (product == null)
                return;
            if (!IapUtility.Inited)
                return;
            // 直接購買
            IapUtility.IapController.BuyProduct(product);
        }

        private void DropdownButton_OnClick()
        {
            if (!mOnlyOnePayMethodMode) // 有切換 Method 的需求才可以按
                OnBackInProductList();
        }

        /// <summary>
        /// method comes from PanelHidden, and a negative value means the choice was cancelled.
        /// Example: mCurrentMethod is 5 and the user cancels, so method -1 becomes 5, the label is
        /// restored and the method stays unchanged. With no earlier choice, the page closes to Main
        /// instead.
        /// </summary>
        private void RebuildProducts(int method)
        {
            if (method < 0) // 取消選擇
            {
                if (mCurrentMethod < 0) // 點按鈕才會進來，再次確認並返回主介面
                {
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
                    return;
                }
                else // 防止 method == -1
                {
                    method = mCurrentMethod;
                }
            }

            // Set before the unchanged check, so a cancelled reselection puts the method name back
            // over the prompt that ShowMethodSelect wrote.
            m_DropdownText.text = IapHelper.GetPaymentMethodName(method);
            if (method == mCurrentMethod)
                return; // 方式不變就返回
            mCurrentMethod = method;
            // While the product list is shown, the back key returns to method selection.
            // OnBackInProductList removes this handler first.
            GlobalBack.AddListener(OnBackInProductList);
            mProducts.Clear();
            if (IapUtility.Inited)
            {
                // Keeps products whose CurrencyType equals mType and whose IsOpen is 1. Example:
                // with mType 0, a product of type 1, or one with IsOpen 0, is left out.
                var products = IapUtility.IapController.PayItemSetting.WithMethod(mCurrentMethod)
                    .Where(p => p.CurrencyType == mType && p.IsOpen == 1);
                mProducts.AddRange(products);
                mProducts.Sort(ProductDefinition.CompareProduct);
            }
            m_ProductScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
            m_ProductScroller.ReloadData();
        }

        private void OnBackInProductList()
        {
            GlobalBack.RemoveListener(OnBackInProductList);
            if (mOnlyOnePayMethodMode) // 只有一種支付方式就直接返回了
            {
                GlobalBack.OnBack();
            }
            else
            {
                ShowMethodSelect();
            }
        }

        private void ShowMethodSelect()
        {
            if (mOnlyOnePayMethodMode)
            { // 跳過選擇
                // With one scheme, products for MethodList[0] are built directly, and the
                // selection panel never opens.
                RebuildProducts(IapUtility.IapController.PayItemSetting.MethodList[0]);
            }
            else
            {
                m_DropdownText.text = Localization.Get("介面文字/選擇儲值");
                // Falls back to an empty list when IapUtility has no controller.
                var methodList = IapUtility.Inited
                    ? IapUtility.IapController.PayItemSetting.MethodList
                    : new List<int>();
                m_MethodSelectPanel.Show(methodList);
            }
        }
    }
}
