/*
 * Keeps Skill_SimpleUse's use handling as it is. PerformSkillEffect spawns the skill item
 * described by the received UseSkillData.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_ShieldAegis : Skill_SimpleUse
	{
		public Skill_ShieldAegis() { }
		public Skill_ShieldAegis(SkillData _data) : base(_data)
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
