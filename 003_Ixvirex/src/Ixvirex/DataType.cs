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
            public const int StickyBullet = 22;
            public const int MineBullet = 23;
            public const int Buff = 24;
        }
    }
}
