/*
 * Purchase item kinds: StoreItems at 0 and Fragments at 1.
 */
namespace Ixvirex
{
    public enum PurchaseItemType
    {
        StoreItems,
		Fragments
    }
}
