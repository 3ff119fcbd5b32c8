namespace Ixvirex.UI.Lobby.Store.ItemBox
{
    /// <summary>
    /// Item categories (item_type[0]) the sell panel handles apart: lucky bags open as ChestItem,
    /// auction-house parts take the value ItemDataType leaves free.
    /// </summary>
    public enum ItemType
    {
        Lucky = ItemDataType.ChestItem,
        MallPart = 13,
    }
}
