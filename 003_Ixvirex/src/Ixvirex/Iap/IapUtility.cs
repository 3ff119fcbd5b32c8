/*
 * Keeps the catalogue of purchasable products and a static front end to the store controller.
 * PayItemSetting copies incoming definitions into ProductDefinition objects and drops empty ids,
 * duplicates and iOS payment schemes. It indexes the products both in insertion order and by
 * product id, and collects the distinct payment schemes. IapUtility creates one controller on the
 * first Initialize, relays each controller event through its own static events, and routes
 * purchases by product id through the controller's PayItemSetting. Handlers attached after
 * Initialize miss anything the controller raises during that call.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Ixvirex.Iap
{
    public class PayItemSetting
    {
        /// <summary>
        /// WithMethod filters this list, so results keep the order in which Init received the
        /// products.
        /// </summary>
        private List<ProductDefinition> mAllProductList = new List<ProductDefinition>(); // product all in a list
        /// <summary>
        /// Holds the same ProductDefinition instances as mAllProductList, so price updates made
        /// through RefreshPrice show up in both.
        /// </summary>
        private Dictionary<string, ProductDefinition> mProductDict = new Dictionary<string, ProductDefinition>(); // key: productId
        /// <summary>
        /// Distinct PaymentSchemeId values in first-seen order. MethodList hands out this same list
        /// rather than a copy.
        /// </summary>
        private List<int> mMethodList = new List<int>();

        public void Clear()
        {
            mAllProductList.Clear();
            mMethodList.Clear();
            mProductDict.Clear();
        }

        /// <summary>
        /// Clears first, so a null sequence leaves the catalogue empty rather than keeping the old
        /// entries.
        /// </summary>
        public void Init(IEnumerable<IProductDefinition> _products)
        {
            Clear();
            if (_products == null)
                return;
            foreach (var p in _products)
            {
                AddProduct(p);
            }
        }

        /// <summary>
        /// _priceDict must be non-null. Only products already in the catalogue get a new
        /// LocalPrice; unknown ids are logged and skipped.
        /// </summary>
        public void RefreshPrice(IDictionary<string, string> _priceDict)
        {
            // pid <-- price
            ProductDefinition pdt;
            foreach (var pair in _priceDict)
            {
                if (mProductDict.TryGetValue(pair.Key, out pdt))
                {
                    pdt.LocalPrice = pair.Value;
                }
                else
                {
                    DebugHelper.LogErrorFormat("RefreshPrice 沒有對應的產品資料:{0}", pair.Key);
                }
            }
        }

        /// <summary>
        /// Checks run in order: null or empty id, then platform validity, then scheme registration,
        /// then the duplicate test.
        /// </summary>
        public void AddProduct(IProductDefinition _ref)
        {
            if (_ref == null || string.IsNullOrEmpty(_ref.ProductId))
            {
                DebugHelper.LogError("無效的商品.");
                return;
            }

            // Products whose scheme is iOS (46 to 49) stop here, before their scheme can reach
            // mMethodList.
            if (!ValidProduct(_ref))
                return;

            // Registered before the duplicate test. A second product with an existing id and a new
            // scheme, say 7, is rejected, but 7 is still added to MethodList.
            if (!mMethodList.Contains(_ref.PaymentSchemeId))
                mMethodList.Add(_ref.PaymentSchemeId);

            if (mProductDict.ContainsKey(_ref.ProductId))
            {
                DebugHelper.LogErrorFormat("重複的商品 : {0}", _ref.ProductId);
            }
            else
            {
                // Stores a copy, so later changes to the caller's definition object don't reach
                // the catalogue.
                var p = ProductDefinition.Create(_ref);
                mAllProductList.Add(p);
                mProductDict.Add(_ref.ProductId, p);
            }
        }

        /// <summary>
        /// Checks are combined with &amp;=, so any single failing check rejects the product. The
        /// only check applied is ValidProduct_AN.
        /// </summary>
        private bool ValidProduct(IProductDefinition p)
        {
            bool valid = true;
            valid &= ValidProduct_AN(p);
            return valid;
        }

        private bool ValidProduct_IOS(IProductDefinition p)
        {
            return IapUtility.IsIosMethod(p.PaymentSchemeId);
        }

        private bool ValidProduct_AN(IProductDefinition p)
        {
            return !IapUtility.IsIosMethod(p.PaymentSchemeId);
        }

        /// <summary>
        /// Returns null for an unknown id. A null id throws from Dictionary.TryGetValue.
        /// </summary>
        public ProductDefinition WithID(string _id)
        {
            ProductDefinition p = null;
            mProductDict.TryGetValue(_id, out p);
            return p;
        }

        /// <summary>
        /// Lazily evaluated: each enumeration reads mAllProductList again, in insertion order.
        /// </summary>
        public IEnumerable<IProductDefinition> WithMethod(int _method)
        {
            return mAllProductList.Where(c => c.PaymentSchemeId == _method).Select(p => (IProductDefinition)p);
        }

        /// <summary>
        /// The live list. The lobby panel reads its Count and element 0 to decide whether method
        /// selection can be skipped.
        /// </summary>
        public List<int> MethodList { get { return mMethodList; } }
    }
   

    /// <summary>
    /// Mutable copy of an IProductDefinition. The catalogue stores these so that prices can be
    /// rewritten after loading.
    /// </summary>
    public class ProductDefinition : IProductDefinition
    {
        public static ProductDefinition Create(IProductDefinition _copyTarget)
        {
            var c = new ProductDefinition();
            c.CopyFrom(_copyTarget);
            return c;
        }

        public string Index { get; set; }

        public string ProductId { get; set; }

        public int Order { get; set; }

        public int PaymentSchemeId { get; set; }

        public string Icon { get; set; }

        public int CurrencyType { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// For others : NTD
        /// </summary>
        public string LocalPrice { get; set; }

        public string USD { get; set; }

        public int IsOpen { get; set; }

        /// <summary>
        /// Copies the ten properties one by one. A property added to this class must be added here
        /// too, or copies will keep its default value.
        /// </summary>
        public void CopyFrom(IProductDefinition data)
        {
            ProductId = data.ProductId;
            PaymentSchemeId = data.PaymentSchemeId;
            Icon = data.Icon;
            CurrencyType = data.CurrencyType;
            Title = data.Title;
            Order = data.Order;
            LocalPrice = data.LocalPrice;
            USD = data.USD;
            Index = data.Index;
            IsOpen = data.IsOpen;
        }

        /// <summary>
        /// 用來對 productDef 排序的 Comparer
        /// </summary>
        public static int CompareProduct(IProductDefinition _a, IProductDefinition _b)
        {
            bool nullA = _a == null;
            bool nullB = _b == null;
            if (nullA && nullB)
                return 0;
            if (nullB)
                return 1;
            if (nullA)
                return -1;
            // Nulls sort first, then Order ascending. Equal Order returns 0, and since List.Sort
            // is not stable, such products may come out in any order.
            return _a.Order.CompareTo(_b.Order);
        }
    }

    public class Product
    {
        public IProductDefinition Definition;
        public string Payload;
    }

    internal class IapUtility
    {
        /// <summary>
        /// Set by Initialize. Inited only checks it for null, so a null controller leaves the
        /// utility uninitialized and a later Initialize tries again.
        /// </summary>
        public static IIapController IapController { get; private set; }
        public static bool Inited { get { return !(IapController == null); } }

        /// <summary>
        /// These static events outlive any panel, so each subscriber must unsubscribe itself, as
        /// IapPanel does in OnDestroy.
        /// </summary>
        public static event Action<string> OnInitialized;
        public static event Action<string> OnInitializeFailed;
        public static event Action<string> ProcessPurchase;
        public static event Action<string> OnPurchaseFailed;
        /// <summary>
        /// Carries only the success flag. The controller argument is dropped, and subscribers read
        /// IapController instead.
        /// </summary>
        public static event Action<bool> OnRefreshed;
        public static event Action OnPurchaseSuccess;

        public static void Initialize()
        {
            // Repeated calls do nothing, so the relay lambdas below are attached to a controller
            // only once.
            if (Inited)
                return;
            var c = GetController();
            IapController = c;
            if (c == null)
                return;
            // Each lambda reads the static event when it fires, so subscribers added after
            // Initialize still receive later events.
            c.OnInitialized += (s) => { if (OnInitialized != null) OnInitialized(s); };
            c.OnInitializeFailed += (s) => { if (OnInitializeFailed != null) OnInitializeFailed(s); };
            c.OnPurchaseFailed += (s) => { if (OnPurchaseFailed != null) OnPurchaseFailed(s); };
            c.ProcessPurchase += (s) => { if (ProcessPurchase != null) ProcessPurchase(s); };
            c.OnRefreshed += (s, i) => { if (OnRefreshed != null) OnRefreshed(s); };
            c.OnPurchaseSuccess += () => { if (OnPurchaseSuccess != null) OnPurchaseSuccess(); };
            // Runs after the wiring so that events raised synchronously during initialization
            // already reach the relays.
            c.Initialize();
        }

        /// <summary>
        /// Before initialization the failure goes out through OnPurchaseFailed instead of an
        /// exception. An unknown id passes null on to the controller.
        /// </summary>
        public static void BuyProduct(string productId)
        {
            if (!Inited)
            {
                if (OnPurchaseFailed != null)
                    OnPurchaseFailed("iap 尚未初始化!!");
                return;
            }

            ProductDefinition p = IapController.PayItemSetting.WithID(productId);
            IapController.BuyProduct(p);
        }

        /// <summary>
        /// Scheme ids 46 to 49 count as iOS. Every other value, including negatives, counts as
        /// non-iOS.
        /// </summary>
        public static bool IsIosMethod(int _method)
        {
            switch (_method)
            {
                case 46:    // iOS
                case 47:    // iOS CHT
                case 48:    // iOS CHN
                case 49:    // iOS test
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Always returns the Android controller.
        /// </summary>
        private static IIapController GetController()
        {
            return new IapController_Android();
        }
    }
}
