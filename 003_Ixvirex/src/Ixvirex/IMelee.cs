/*
 * Extends the weapon contract with the melee type exposed through MeeleType.
 */
using UnityEngine;

namespace Ixvirex{
	internal interface IMelee : IWeapon{

		MeleeType MeeleType{get;}
	}
}
