/*
 * A Skill_SimpleUse skill aimed from the user's RoleLookPt, which is read once at construction.
 * PerformSkillEffect plays the generic use effect at the received pose, attached to EffectLight01
 * when the user's operator exists.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_PenetrateBuff : Skill_SimpleUse
	{
		public Skill_PenetrateBuff() { }
		public Skill_PenetrateBuff(SkillData _data) : base(_data)
		{
			mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).RoleLookPt;
		}
		
		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator chOperator = CharacterStatus.Instance.GetPlayerOperator(_data.User);
			Transform optionPt = (chOperator == null) ? null : chOperator.EffectPt.EffectLight01;
			
			SkillManager.Instance.CreateSimpleEffect(
				_data.User,
				_data.Pos, _data.Rot,
				_data.SkillData,
				optionPt,
				SkillEffectType.Use,
				"effect/skill_effect"
			);
		}
		
	}
}
