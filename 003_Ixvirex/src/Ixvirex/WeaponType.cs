/*
 * Weapon kinds: Gun at 0 and Meele at 1.
 */
namespace Ixvirex{
	public enum WeaponType{
		Gun,
		Meele,
	}
}
