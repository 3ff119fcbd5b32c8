/*
 * Read-only description of one purchase option cell. It is built either from a StoreItemBuyData
 * entry or directly from currency, amount, total price, currency sprite and icon path.
 */
namespace Ixvirex.UI.Lobby.Store.Purchase
{
    public class PurchaseItemCellData
    {
        public PurchaseItemCellData(StoreItemBuyData _data)
        {
            this.ValidDays = _data.ValidDays;
            // Count arrives as a string and is converted here with Tools.ToInt32.
            this.Amount = Tools.ToInt32(_data.Count);
            // The entry's Price is taken as the cell's total, not multiplied by Amount.
            this.TotalPrice = _data.Price;
            this.CurrencyType = _data.Currency;
            this.CurrencySpriteName = _data.CurrencyImg;
            this.IconPath = _data.Image;
            this.TagText = _data.TagText;
            this.TagSpriteName = _data.TagImg;
            this.Rank = _data.Rank;
        }

        public PurchaseItemCellData(Currency _currencyType, int _amount, int _totalPrice, string _currencySpriteName, string _iconPath)
        {
            this.CurrencyType = _currencyType;
            this.Amount = _amount;
            this.TotalPrice = _totalPrice;
            this.CurrencySpriteName = _currencySpriteName;
            this.IconPath = _iconPath;

            // Strings are set to empty rather than null, because PurchaseItemCellView.UpdateInfo
            // calls ValidDays.Equals and would fail on null; an empty ValidDays shows no duration.
            // Rank keeps its default of 0.
            this.ValidDays = string.Empty;
            this.TagText = string.Empty;
            this.TagSpriteName = string.Empty;
        }
        public string ValidDays { get; private set; }
        public int Amount { get; private set; }
        public int TotalPrice { get; private set; }
        public Currency CurrencyType { get; private set; }

        public string CurrencySpriteName { get; private set; }
        public string IconPath { get; private set; }

        public int Rank
        {
            get;
            private set;
        }

        public string TagText { get; private set; }
        public string TagSpriteName { get; private set; }
    }
}
