/*
 * Stands in for a real store controller behind IIapController. Buying only logs the product and
 * raises ProcessPurchase with a fixed success message. Initialize raises OnInitialized, and
 * RefreshPayItems reports success with this instance as the controller. Its PayItemSetting starts
 * empty and nothing in this class fills it, so listeners that ask it for products after a refresh
 * get none.
 */
using System;
using Ixvirex.Iap;

namespace Ixvirex.Iap
{
    class IapController_Mock : IIapController
    {
        public event Action<string> OnInitialized;
        public event Action<string> OnInitializeFailed;
        public event Action<string> OnPurchaseFailed;
        /// <summary>
        /// Raised by RefreshPayItems with true and this instance, so handlers can read
        /// PayItemSetting from the sender.
        /// </summary>
        public event Action<bool, IIapController> OnRefreshed;
        public event Action<string> ProcessPurchase;
        public event Action OnPurchaseSuccess;

        public PayItemSetting PayItemSetting { get { return mPayItemSetting; } }
        private PayItemSetting mPayItemSetting = new PayItemSetting();

        public void BuyProductByPID(string pid)
        {
            DebugHelper.LogFormat("你買到了 {0}...............假的!!!", pid);
            if (ProcessPurchase != null)
            {
                ProcessPurchase("succeed from mock controller.");
            }
        }

        public void BuyProduct(IProductDefinition p)
        {
            DebugHelper.LogFormat("你買到了 {0}...............假的!!!", p.Title);
            if (ProcessPurchase != null)
            {
                ProcessPurchase("succeed from mock controller.");
            }
        }

        public void Initialize()
        {
            if (OnInitialized != null)
            {
                OnInitialized("Mock.Initialize");
            }
        }

        public void RefreshPayItems()
        {
            if (OnRefreshed != null)
            {
                OnRefreshed(true, this);
            }
        }

        public void HandleAppPause(bool pause)
        {
        }

        public void HandleAppQuit()
        {
        }
    }
}
