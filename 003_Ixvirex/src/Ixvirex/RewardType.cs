/*
 * Reward kinds None, Diamond, Gold, Gun and Item, numbered 0 to 4.
 */
namespace Ixvirex
{
	public enum RewardType
    {
	    None,
		Diamond,
		Gold,
		Gun,
		Item
	}
}
