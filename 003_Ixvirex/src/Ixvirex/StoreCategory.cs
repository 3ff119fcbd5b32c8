namespace Ixvirex
{
    /// <summary>
    /// Category ids are sparse, with 8 to 98 unused, so they cannot index an array.
    /// </summary>
    public enum StoreCategory
    {
        Consumables = 1,
        Accessories = 2,
        WeaponMats = 3,
        FreeChest = 4,
        Special = 5,
        SkinMats = 6,
        Chests = 7,
        CashItem = 99,
    }
}
