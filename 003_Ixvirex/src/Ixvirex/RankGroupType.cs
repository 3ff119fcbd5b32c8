/*
 * Rank tiers from None at 0, then Bronze upward to Diamond at 5.
 */
namespace Ixvirex {
	public enum RankGroupType {
	    None,
		Bronze,
		Silver,
		Gold,
		Platinum,
		Diamond
	}
}
