namespace Ixvirex
{
    /// <summary>
    /// Category ids are sparse, with 4, 5 and 8 to 98 unused, so they cannot index an array.
    /// </summary>
    public enum StoreCategory
    {
        Consumables = 1,
        Accessories = 2,
        WeaponMats = 3,
        SkinMats = 6,
        Chests = 7,
        CashItem = 99,
    }
}
