/*
 * Property kinds numbered 0 to 9 in WeaponElement's order, with Thunder at Lightning's value 3.
 */
using UnityEngine;

namespace Ixvirex{
	public enum PropertyType{
		None,
		Fire,
		Water,
		Thunder,
		Wind,
		Light,
		Dark,
		Poison,
		ArmorBreak,
		Earth
	}
}
