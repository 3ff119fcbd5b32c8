/*
 * Store purchase display fields, mostly strings, with an int price, a Currency and an int rank.
 */
namespace Ixvirex.UI.Lobby.Store {
    public struct StoreItemBuyData
    {
		public string Image;
		public string ValidDays;
        public string Count;
	    public string TagImg;
	    public string TagText;
		public int Price;
		public Currency Currency;
	    public string CurrencyImg;
		public int Rank;
	}
}
