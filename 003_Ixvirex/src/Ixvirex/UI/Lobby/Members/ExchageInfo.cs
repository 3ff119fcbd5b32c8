/*
 * Bundles what an exchange display needs: the target item id, its icon path and name, the required
 * count and the material name.
 */
namespace Ixvirex.UI.Lobby.Members
{
    public struct ExchageInfo
    {
        public string       ItemID ;              // 物品ID
        public string       ItemIconPath;
        public string       ExchangeItemName;      // 可兌換物品名稱
        public int          RequireCount ;         // 兌換所需數量
        public string       MaterialName;          // 兌換物品名稱
    }
}
