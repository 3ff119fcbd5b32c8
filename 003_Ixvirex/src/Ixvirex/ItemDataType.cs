/*
 * Item data categories numbered by declaration order from 0, except Voucher, fixed at 14, which
 * leaves 13 without a member.
 */
using UnityEngine;

namespace Ixvirex{
	public enum ItemDataType{
		Accessories,
		RoleExpItem,
		WeaponMaterial,
		GameItem,
		ChestKey,
		ChestItem,
		SkinMaterial,
		BattleItem_Melee,
		BattleItem_Throw,
		BattleItem_Put,
		BattleItem_Supply,
		Weapon,
	    BattleItem_Passive,
		Voucher=14,
	}
}
