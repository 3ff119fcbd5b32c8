/*
 * A Skill_SimpleUse skill that takes its use transform from the user's effect root, looked up once
 * at construction. PerformSkillEffect plays the generic use effect at the received pose, attached
 * to EffectLight01 when the user's operator is found.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_MoveSpeedBuff : Skill_SimpleUse
	{
		public Skill_MoveSpeedBuff() { }
		public Skill_MoveSpeedBuff(SkillData _data) : base(_data)
		{
			mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).EffectPt.Root.transform;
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
