/*
 * Row data for a skin exchange cell; ExchangeSkinCell looks ID up in Data.Skin and Tag up as a
 * badge sprite.
 */
namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class ExchageSkinCellViewData
    {
        public string MallPK;
        public string ID;
        public string Tag;
        public bool Selected;
        public string UntilDate;
        public string LimitedNum;
        public int Rank;
    }
}
