/*
 * A Skill_ClickSelfSelect skill switched to drag-button triggering. PerformSkillEffect plays the
 * generic use effect at the received pose and attaches it to the user's EffectLight01 point when
 * that user's operator exists.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_LifeLink : Skill_ClickSelfSelect
	{
		public Skill_LifeLink() { }
		public Skill_LifeLink(SkillData _data) : base(_data)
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
