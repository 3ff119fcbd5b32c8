/*
 * Melee weapon kinds: Sword is 0 and Fist is 1.
 */
using UnityEngine;

namespace Ixvirex{
	public enum MeleeType{
		Sword,
		Fist,
	}
}
