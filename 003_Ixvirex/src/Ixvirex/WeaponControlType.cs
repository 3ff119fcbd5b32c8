/*
 * Weapon control modes numbered 0 to 4, with None set apart at 999.
 */
namespace Ixvirex{
	public enum WeaponControlType{
		ScreenFire,
		ScopeFire,
		HoldSkill,
		ButtonFire,
		ScopeCanFire,
		None = 999,
	}
}
