/*
 * Item sell data: backpack id, icon and name, maximum count, per-unit price and rank.
 */
namespace Ixvirex.UI.Lobby.Store.ItemBox {
    public struct ItemSellInfo
    {
        public string BackPackID;
        public string ItemIconPath;
        public string ItemName;
        public int MaxCount;
        public int PerSellPrice;
        public int Rank;
    }
}
