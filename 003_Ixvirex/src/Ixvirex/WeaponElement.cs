/*
 * Weapon elements None through Earth, 0 to 9, in PropertyType's order.
 */
namespace Ixvirex{
	public enum WeaponElement{
		None,
		Fire,
		Water,
		Lightning,
		Wind,
		Light,
		Dark,
		Poison,
        ArmorBreak,
        Earth
	}
}
