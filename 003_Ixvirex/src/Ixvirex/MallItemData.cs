/*
 * Parses one shop entry from a server dictionary: item id, tag, free time, sell options, limit
 * window and remaining count, plus the item and mall table rows it refers to. Each element of the
 * "sell" list becomes a nested SellInfo, which decodes a three-slot price array (diamond, gold,
 * cash), picks one currency and, for English, rewrites a non-empty discount text. Entries whose
 * amount is not positive are dropped. CheckTableData runs last, after all lookups, and logs when
 * the item row is missing.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

namespace Ixvirex
{
    public class MallItemData : PurchaseItemData
    {
        private Data_Item mDetail = null;
        private Data_Mall mMallData = null;
        private readonly List<MallItemData.SellInfo> mSellInfo = new List<MallItemData.SellInfo>();

        public MallItemData(int category, string id, Dictionary<string, object> dict)
        {
#region //==== vars ====
            mCategory = category;
            mId = id;
            mItemId = ObjectUtility.GetStringValue(dict, "item_id", string.Empty);
            mTag = ObjectUtility.GetStringValue(dict, "tag", string.Empty);
            Data.Item.TryGet(mItemId, out mDetail);
            Data.Mall.TryGet(mId, out mMallData);
            SortOrder = mMallData == null ? "0" : mMallData.SortOrder;
            // Only the value 1 counts as recommended; a missing mall row gives false here and sort
            // order "0" above.
            IsRecommanded = mMallData == null ? false : mMallData.IsRecommended == 1;
            mFreeUnixTime = ObjectUtility.GetDoubleValue(dict, "free_time", 0);
#endregion
#region //==== Sell ====
            // A missing "sell" key gives null, which AnalyseSellInfo skips, leaving Sells empty.
            List<object> sellInfo = ObjectUtility.GetListValue(dict, "sell", null);
            AnalyseSellInfo(sellInfo);
#endregion
#region //==== limit ====
            Dictionary<string, object> limitInfo = ObjectUtility.GetDictionaryValue(dict, "limit", null);
            AnalyseLimitInfo(limitInfo);
#endregion
#region //==== remain ====
            Remain = ObjectUtility.GetIntValue(dict, "remain", 0);
#endregion
            CheckTableData();
        }

        public List<MallItemData.SellInfo> Sells { get { return mSellInfo; } }
        public Data_Item Detail { get { return mDetail; } }
        public Data_Mall MallData { get { return mMallData; } }
        public string BeginDate { get; private set; }
        public string UntilDate { get; private set; }
        public int Remain { get; private set; }
        public bool IsRecommanded { get; private set; }

        #region //==== Method ====
        protected override void CheckTableData()
        {
            if(mDetail == null) { DebugHelper.LogErrorFormat("MallData {0} 沒有道具資料 {1}", mId, mItemId); }
        }
        private void AnalyseSellInfo(List<object> _list)
        {
            if(_list != null)
            {
                SellInfo sellInfo;
                for(int i=0; i<_list.Count; ++i)
                {
                    sellInfo = new SellInfo(ObjectUtility.GetDictionaryValue(_list, i, null));
                    // A null list element still yields a SellInfo with Amount 0, so it is filtered
                    // out here along with any entry whose amount is 0 or negative.
                    if(sellInfo.Amount > 0) { mSellInfo.Add(sellInfo); }
                }
            }
        }
        private void AnalyseLimitInfo(Dictionary<string, object> _dict)
        {
            if(_dict != null)
            {
                // Dates are formatted month/day without zero padding, so 7 March becomes "3/7";
                // without a "limit" dictionary both properties stay null.
                BeginDate = Utility.GetDateTime(ObjectUtility.GetDoubleValue(_dict, "begin", 0)).ToString("M/d");
                UntilDate = Utility.GetDateTime(ObjectUtility.GetDoubleValue(_dict, "until", 0)).ToString("M/d");
            }
        }
        #endregion

        public class SellInfo
        {
            private string mDiscountMessgae = null;
            private int mAmount = 0;
            private int mExpire = 0;
            /// <summary>
            /// The -1 values remain when the "price" list is absent, and a null dictionary returns
            /// before any field is read, also keeping Amount at 0.
            /// </summary>
            private int mPriceDiamond = -1;
            private int mPriceGold = -1;
            private float mPriceCash = -1f;
            /// <summary>
            /// Public and mutable; the constructor overwrites this Gold default unless it returns
            /// early on a null dictionary.
            /// </summary>
            public Currency Currency = Currency.Gold;

            public SellInfo(Dictionary<string, object> dict)
            {
                if(dict == null) { return; }
                mDiscountMessgae = ObjectUtility.GetStringValue(dict, "percent_show", string.Empty);
                mAmount = ObjectUtility.GetIntValue(dict, "amount", 0);
                mExpire = ObjectUtility.GetIntValue(dict, "day", 0);
                //=== 價格 ===
                List<object> priceList = ObjectUtility.GetListValue(dict, "price", null);
                if(priceList != null)
                {
                    mPriceDiamond =     ObjectUtility.GetIntValue(priceList, 0, -1);
                    mPriceGold =        ObjectUtility.GetIntValue(priceList, 1, -1);
                    mPriceCash =        ObjectUtility.GetFloatValue(priceList, 2, -1f);
                }
                // Gold wins over diamond and diamond over cash: prices [0, 0, 150] skip gold and
                // diamond and give Cash, and no positive price gives Unknown.
                if(mPriceGold > 0) { Currency = Currency.Gold; }
                else if(mPriceDiamond > 0) { Currency = Currency.Diamond; }
                else if(mPriceCash > 0f) { Currency = Currency.Cash; }
                else { Currency = Currency.Unknown; }
                //===
                if(mDiscountMessgae != string.Empty) { TransformDiscountValue(); }
            }
            #region //==== Properties ====
            public string DiscountMessage { get { return mDiscountMessgae; } }
            public int Amount { get { return mAmount; } }
            public int Expire { get { return mExpire; } }
            public int PriceDiamond { get { return mPriceDiamond; } }
            public int PriceGold { get { return mPriceGold; } }
            public float PriceCash { get { return mPriceCash; } }
            #endregion

            #region //==== Method ====
            private void TransformDiscountValue()
            {
                // Only for en_us: a one-character value is read as tenths, so "8" becomes 100 - 80
                // = "20", and a longer value as a whole number, so "85" becomes "15". Other
                // languages keep the text as sent.
                if(Localization.CurrentLanguage == LanguageType.en_us.ToString())
                {
                    if(mDiscountMessgae.Length == 1)
                    {
                        mDiscountMessgae = (100 - Convert.ToInt32(mDiscountMessgae) * 10).ToString();
                    }
                    else
                    {
                        mDiscountMessgae = (100 - Convert.ToInt32(mDiscountMessgae)).ToString();
                    }
                }
            }
            #endregion
        }
    }
}
