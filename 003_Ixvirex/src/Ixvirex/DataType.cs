namespace Ixvirex
{
    /// <summary>
    /// Codes of the item table's type column (道具類別) that battle code branches on.
    /// </summary>
    public static class DataType
    {
        /// <summary>
        /// Battle items: the value of IItem_Grocery.Type that tells how ItemManager uses them.
        /// </summary>
        public static class ThrowItemType
        {
            public const int SpecialBullet = 21;
            public const int StickyBullet = (int)ItemDataType.BattleItem_Throw;
            public const int MineBullet = (int)ItemDataType.BattleItem_Put;
            public const int Buff = (int)ItemDataType.BattleItem_Supply;
        }
    }
}
