/*
 * Builds purchase options for one item from its table row and sends the chosen one to the server.
 * LoadData reads the item and quantity, then adds a display cell and a FragmentBuyData for each of
 * the row's two currency slots that is not Currency.None. Both lists are filled at the same index,
 * so SelectedIndex addresses both. Buy takes the selected entry, checks the player's balance
 * against its total, copies it into BuyItemData and sends it as a buy_grocery socket request.
 */
using System.Collections.Generic;
namespace Ixvirex.UI.Lobby.Store.Purchase
{
    public class FragmentViewModel : IPurchaseViewModel
    {
        private List<PurchaseItemCellData> mCellDatas = new List<PurchaseItemCellData>();

        public List<PurchaseItemCellData> CellDatas { get { return mCellDatas; } }


        private Data_Item mItemTable;

        private List<FragmentBuyData> mBuyInfoList = new List<FragmentBuyData>();

        public string ItemID
        {
            get { return mItemTable.Id; }
        }

        public int SelectedIndex { get; set; }

        public void Destroy()
        {
        }

        BuyItemData mBuyJsonData = new BuyItemData();

        public void LoadData(params object[] args)
        {
            mCellDatas.Clear();
            mBuyInfoList.Clear();

            // args[0] is not read. args[1] must be a Data_Item and args[2] a boxed int, or these
            // casts throw.
            mItemTable = (Data_Item)args[1];
            int amount = (int)args[2];

            string resID = string.Format("pic/item/{0}", mItemTable.ICON圖號);


            Currency e1 = (Currency)mItemTable.購買幣值1;
            if (e1 != Currency.None)
            {
                // The total is unit price times amount; a unit price of 30 with amount 5 gives
                // 150. The cell shows the total, while FragmentBuyData keeps both the unit price
                // and the total.
                int p1 = mItemTable.購買單價1 * amount;
                mCellDatas.Add(new PurchaseItemCellData(e1, amount, p1, e1.GetCurrencySpriteName(), resID));
                mBuyInfoList.Add(new FragmentBuyData(e1, amount, mItemTable.購買單價1, p1));
            }


            Currency e2 = (Currency)mItemTable.購買幣值2;
            if (e2 != Currency.None)
            {
                int p2 = mItemTable.購買單價2 * amount;
                mCellDatas.Add(new PurchaseItemCellData(e2, amount, p2, e2.GetCurrencySpriteName(), resID));
                mBuyInfoList.Add(new FragmentBuyData(e2, amount, mItemTable.購買單價2, p2));
            }

            // Resets the choice to the first option. If neither currency slot is set, both lists
            // stay empty.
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

            FragmentBuyData data = mBuyInfoList[SelectedIndex];

            // The balance check uses the total, not the unit price. When it fails, no request is
            // sent.
            if (!IsCurrencyEnough(data))
            {
                return;
            }

            mBuyJsonData.item_id = mItemTable.Id;
            // Diamond maps to 0 and anything else to 1. Because IsCurrencyEnough has already
            // refused every currency except Diamond and Gold, 1 always means gold here.
            mBuyJsonData.money_type = ((data.CurrencyType == Currency.Diamond) ? 0 : 1);
            mBuyJsonData.amount = data.Amount;
            // The unit price goes into price; the total is only used for the balance check.
            mBuyJsonData.price = data.Price;
            // The same BuyItemData object is reused and overwritten on every call.
            string buyString = JsonTools.ToJson(mBuyJsonData);
            string arg = string.Format("buy_grocery {0}", buyString);
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, arg);
            request.SetContent(Localization.Get("介面文字/處理中"));
            request.Send();
        }


        /// <summary>
        /// Returns true only for Diamond or Gold, and only when PreCheck.Directly accepts the
        /// total; every other currency is refused.
        /// </summary>
        private bool IsCurrencyEnough(FragmentBuyData _data)
        {
            switch (_data.CurrencyType)
            {
                case Currency.Diamond:
                    if (PreCheck.Directly.Diamond(_data.TotalPrice))
                    {
                        return true;
                    }
                    return false;
                case Currency.Gold:
                    if (PreCheck.Directly.Gold(_data.TotalPrice))
                    {
                        return true;
                    }
                    return false;
            }
            return false;
        }
    }

    /// <summary>
    /// One purchase option: currency, quantity, unit price and the total precomputed by LoadData.
    /// </summary>
    class FragmentBuyData
    {
        public FragmentBuyData(Currency _currency, int _amount, int _price, int _totalPrice)
        {
            this.CurrencyType = _currency;
            this.Amount = _amount;
            this.Price = _price;
            this.TotalPrice = _totalPrice;
        }

        public Currency CurrencyType { get; private set; }
        public int Amount { get; private set; }
        public int Price { get; private set; }

        public int TotalPrice { get; private set; }

    }

    /// <summary>
    /// Its public fields become the JSON payload that Buy builds with JsonTools.ToJson.
    /// </summary>
    [System.Serializable]
    class BuyItemData
    {
        public string item_id;
        public int amount;
        public int money_type;
        public int price;
    }
}
