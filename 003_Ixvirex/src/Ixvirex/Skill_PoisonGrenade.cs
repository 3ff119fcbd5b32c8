/*
 * Keeps Skill_Grenade's use handling unchanged. PerformSkillEffect spawns the skill item described
 * by the received UseSkillData.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_PoisonGrenade : Skill_Grenade
	{
		public Skill_PoisonGrenade() { }
		public Skill_PoisonGrenade(SkillData _data) : base(_data)
		{
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos, _data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
		}

	}
}
