/*
 * Enumerates weapon asset kinds from 0; none is -1, and total, at 9, counts the kinds from rifle
 * to heavymachinegun.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public enum WeaponAssetType
	{
		none = -1,
		rifle = 0,
		sniper = 1,
		dualgun = 2,
		bow = 3,
		dualedge = 4,
		automaticsniperrifle = 5,
		poker = 6,
		flamethrower = 7,
		heavymachinegun = 8,
		total
	}
}
