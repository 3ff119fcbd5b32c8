/*
 * A Skill_ClickSelfSelect skill triggered by dragging its button. PerformSkillEffect plays the
 * generic use effect at the received pose, attached to the user's EffectLight01 when that user's
 * operator exists.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Relive : Skill_ClickSelfSelect
	{
		public Skill_Relive() { }
		public Skill_Relive(SkillData _data) : base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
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
