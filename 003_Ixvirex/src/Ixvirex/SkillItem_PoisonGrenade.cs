/*
 * Replaces the grenade attack with a single RPC_SkillExtension broadcast to all clients, carrying
 * the item's pose, skill data and RawData.技能群組.
 */
using UnityEngine;

namespace Ixvirex{
	public class SkillItem_PoisonGrenade : SkillItem_Grenade {
		protected override void SendAttack()
		{
            GameNetwork.RPC("RPC_SkillExtension", GSRPCMode.All, UserID, transform.position, transform.rotation, string.Empty, WeaponIndex, SkillID, RawData.技能群組, SkillItemRID);
        }
	}
}
