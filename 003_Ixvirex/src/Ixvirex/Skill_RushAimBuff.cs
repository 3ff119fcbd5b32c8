/*
 * A Skill_SimpleUse skill whose use transform is the user's RoleLookPt, fetched once at
 * construction. PerformSkillEffect shows the generic use effect at the received pose, attached to
 * EffectLight01 if the user's operator is found.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_RushAimBuff : Skill_SimpleUse
	{
		public Skill_RushAimBuff() { }
		public Skill_RushAimBuff(SkillData _data) : base(_data)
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
