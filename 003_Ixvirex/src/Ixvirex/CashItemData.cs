/*
 * Builds a purchasable entry for a real-money product from a server dictionary. It reads the
 * product id and remaining count, looks up the direct_purchase row by id and the iap row by
 * product id, and copies sort order, icon and tag from the direct_purchase row. It then builds a
 * single SellInfo whose cash price comes from the iap row, so Sells has the same shape as a mall
 * entry's sell list. A missing table row is logged, not thrown.
 */
using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex
{
    public class CashItemData : PurchaseItemData
    {
        //=== Table Data ===
        private Data_DirectPurchase mCashDetail = null;
        private Data_Iap mIapProduct = null;
        private readonly List<MallItemData.SellInfo> mSellInfo = new List<MallItemData.SellInfo>();

        public CashItemData(int category, string id, Dictionary<string, object> dict)
        {
#region //==== vars ====
            mCategory = category;
            mId = id;
            ProductID = ObjectUtility.GetStringValue(dict, "Product ID", string.Empty);
            RemainCount = ObjectUtility.GetIntValue(dict, "RemainCount", 0);
            // Both lookups must run before SetSellInfo, which reads mCashDetail and mIapProduct; a
            // failed lookup leaves that field null.
            Data.DirectPurchase.TryGet(mId, out mCashDetail);
            Data.Iap.TryGetByPID(ProductID, out mIapProduct);
            SortOrder = mCashDetail == null ? "0" : mCashDetail.SortOrder;
            if(mCashDetail != null)
            {
                //=== 處理字串欄位 ===
                IconPath = mCashDetail.IconPath;
                mTag = mCashDetail.Tag;
            }
#endregion
            SetSellInfo();
            CheckTableData();
        }

        #region //==== Properties ====
        public string ProductID { get; protected set; }
        public string IconPath { get; protected set; }
        public int RemainCount { get; protected set; }
        public Data_DirectPurchase CashDetail { get { return mCashDetail; } }
        public Data_Iap IapProduct { get { return mIapProduct; } }
        public List<MallItemData.SellInfo> Sells { get { return mSellInfo; } }
        #endregion

        #region //==== Method ====
        private void SetSellInfo()
        {
            if(mCashDetail == null) { return; }
            Dictionary<string, object> dict = new Dictionary<string, object>();
            List<object> priceList = new List<object>();
            // The diamond and gold slots are 0, so SellInfo chooses Cash when the price added
            // below is above 0; without an iap row the list keeps only these two entries.
            priceList.Add(0);
            priceList.Add(0);
            if(mIapProduct != null)
            {
                // A display area that includes "TW" selects the ntd price, any other area the usd
                // price; the price goes into the third slot, which SellInfo reads as the cash
                // price.
                bool isTw = mCashDetail.DisplayArea.Contains("TW");
                float price = isTw ? Tools.ToSingle(mIapProduct.ntd) : Tools.ToSingle(mIapProduct.usd);
                priceList.Add(price);
            }
            // An amount of 1 is positive, the same condition MallItemData uses to keep a sell
            // entry.
            dict.Add("amount", 1);
            dict.Add("day", -1);
            dict.Add("price", priceList);
            MallItemData.SellInfo sellInfo = new MallItemData.SellInfo(dict);
            mSellInfo.Add(sellInfo);
        }
        protected override void CheckTableData()
        {
            if(mCashDetail == null) { DebugHelper.LogErrorFormat("direct_purchase表找不到CashItemData {0}", mId); }
            if(mIapProduct == null) { DebugHelper.LogErrorFormat("iap表找不到Product ID {0}", ProductID); }
        }
        #endregion
    }
}
