/*
 * A Skillbase skill whose UseSkill sends the request with mUseTrans's current position and
 * rotation. PerformSkillEffect spawns the skill item described by the received UseSkillData.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_WeaponBreak : Skillbase
	{
		public Skill_WeaponBreak() { }
		public Skill_WeaponBreak(SkillData _data) : base(_data)
		{
		}
		
		protected override void UseSkill()
		{
			base.UseSkill();
			
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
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
