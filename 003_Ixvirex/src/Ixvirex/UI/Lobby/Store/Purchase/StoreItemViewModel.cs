/*
 * Turns a store entry's sell infos into purchase options and sends the selected one as a mall_buy
 * socket request. LoadData takes the StoreItemCellViewData from args[1] and looks up its item row.
 * It builds one StoreItemBuyData per sell info with a positive amount, then mirrors each into a
 * PurchaseItemCellData, so both lists share indices. Buy takes the entry at SelectedIndex, checks
 * the balance, and serializes the mall key, item, currency, price, count and validity into the
 * request. Every early return in LoadData leaves both lists empty and leaves SelectedIndex at its
 * previous value.
 */
using System.Collections.Generic;
namespace Ixvirex.UI.Lobby.Store.Purchase
{

    public class StoreItemViewModel : IPurchaseViewModel
    {
        private StoreItemCellViewData mItemData;
        private Data_Item mItemTable;

        private List<StoreItemBuyData> mBuyInfoList = new List<StoreItemBuyData>();

        private List<PurchaseItemCellData> mCellDatas = new List<PurchaseItemCellData>();

        public string ItemID
        {
            get { return mItemTable.Id; }
        }

        public int SelectedIndex { get; set; }

        public List<PurchaseItemCellData> CellDatas { get { return mCellDatas; } }

        StoreBuyDataJson mBuyJsonData = new StoreBuyDataJson();

        public void Destroy()
        {
        }

        /// <summary>
        /// 參數(1)StorePanel(2)StoreItemCellData
        /// </summary>
        /// <param name="args"></param>
        public void LoadData(params object[] args)
        {
            mBuyInfoList.Clear();
            mCellDatas.Clear();
            
            // The cast runs before the null check, so a wrong type in args[1] throws instead of
            // logging. A null entry passes the cast and is caught by the check.
            mItemData = (StoreItemCellViewData)(args[1]);

            if (mItemData == null)
            {
                DebugHelper.LogError("StoreItemCellViewData不存在");
                return;
            }

            mItemTable = Data.Item[mItemData.ID];
            if (mItemTable == null)
            {
                DebugHelper.LogErrorFormat("Item不存在:{0}", mItemData.ID);
                return;
            }

            // Every option shares one icon path, built from the item row's icon number.
            SetupStoreItemBuyData(string.Format("pic/item/{0}", mItemTable.ICON圖號));

            // Reached when there is no sell info at all or none has a positive amount; the lists
            // stay empty.
            if (mBuyInfoList.Count == 0)
            {
                DebugHelper.LogErrorFormat("未設定購買方案: {0}", mItemData.ID);
                return;
            }

            for (int i = 0; i < mBuyInfoList.Count; i++)
            {
                mCellDatas.Add(new PurchaseItemCellData(mBuyInfoList[i]));
            }

            SelectedIndex = 0;
        }

        public void Buy()
        {
            int count = mBuyInfoList.Count;
            if (count <= 0 && SelectedIndex >= count)
            {
                DebugHelper.LogErrorFormat("錯誤, 資料:{0}, 目前選擇:{1}", count, SelectedIndex);
                return;
            }

            StoreItemBuyData data = mBuyInfoList[SelectedIndex];

            if (!IsCurrencyEnough(data))
            {
                return;
            }

            mBuyJsonData.idx = mItemData.MallPK;
            mBuyJsonData.item_id = mItemData.ID;
            // Diamond maps to 0 and anything else to 1. IsCurrencyEnough refuses everything except
            // Diamond and Gold, so 1 always means gold here.
            mBuyJsonData.money_type = (data.Currency == Currency.Diamond) ? 0 : 1;
            // The price is the option's stored price, the same value the balance check used and
            // the cell showed as its total.
            mBuyJsonData.price = data.Price;
            mBuyJsonData.item_num = data.Count;
            // Count and expiry are sent as the same strings built in SetupStoreItemBuyData and
            // shown in the cell.
            mBuyJsonData.item_livetime = data.ValidDays;
            string buyString = JsonTools.ToJson(mBuyJsonData);
            string arg = string.Format("mall_buy {0}", buyString);
            // No progress text is set on this request, unlike the buy_grocery request.
            SocketRequestFactory.Create(SocketReqMode.Default, arg).Send();

        }

        private void SetupStoreItemBuyData(string _icon)
        {
            // Without sell info nothing is added, and LoadData then logs that no purchase plan is
            // set.
            if (!mItemData.HasSellInfo)
            {
                return;
            }

            for (int i = 0; i < mItemData.Sellinfos.Length; ++i)
            {
                MallItemData.SellInfo _sellinfo = mItemData.Sellinfos[i];
                
                // Options with zero or negative amount are skipped, so option indices can differ
                // from Sellinfos indices. With amounts 0, 5 and 10, the list holds two entries:
                // index 0 for 5 and index 1 for 10.
                if (_sellinfo.Amount <= 0)
                {
                    continue;
                }

                StoreItemBuyData buyInfo;
                buyInfo = new StoreItemBuyData();

                buyInfo.Image = _icon;

                buyInfo.Rank = mItemData.Rank;

                // Expire is stored as text; the cell view shows "-1" as permanent.
                buyInfo.ValidDays = _sellinfo.Expire.ToString();

                buyInfo.Count = _sellinfo.Amount.ToString();

                // A discount message fills the tag text through the localized discount format and
                // sets the "off2" tag sprite. Otherwise both tag fields are empty.
                if (!string.IsNullOrEmpty(_sellinfo.DiscountMessage))
                {
                    string msg = Localization.Get("商店/折扣");
                    buyInfo.TagText = string.Format(msg, _sellinfo.DiscountMessage);
                    buyInfo.TagImg = "off2";
                }
                else
                {
                    buyInfo.TagText = string.Empty;
                    buyInfo.TagImg = string.Empty;
                }

                buyInfo.Currency = _sellinfo.Currency;
                // Gold and Diamond each take their matching price and coin sprite. Any other
                // currency gets price 0 and no sprite, and later fails IsCurrencyEnough, so it
                // cannot be bought.
                switch (buyInfo.Currency)
                {
                    case Currency.Gold:
                        buyInfo.Price = _sellinfo.PriceGold;
                        buyInfo.CurrencyImg = "pic_coin";
                        break;
                    case Currency.Diamond:
                        buyInfo.Price = _sellinfo.PriceDiamond;
                        buyInfo.CurrencyImg = "pic_coin_GS";
                        break;
                    default:
                        buyInfo.Price = 0;
                        buyInfo.CurrencyImg = string.Empty;
                        break;
                }

                mBuyInfoList.Add(buyInfo);
            }
        }

        /// <summary>
        /// The stored price is treated as the whole cost of the option and is checked as-is, with
        /// no multiplication by count.
        /// </summary>
        private bool IsCurrencyEnough(StoreItemBuyData _data)
        {
            switch (_data.Currency)
            {
                case Currency.Diamond:
                    if (PreCheck.Directly.Diamond(_data.Price))
                    {
                        return true;
                    }
                    return false;
                case Currency.Gold:
                    if (PreCheck.Directly.Gold(_data.Price))
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }
    }
}
