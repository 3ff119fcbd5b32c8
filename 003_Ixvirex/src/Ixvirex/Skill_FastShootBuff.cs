/*
 * When performed, creates the Use effect from skill_effect at the sent position and rotation. The
 * effect is linked to the user's EffectLight01 point if the user's operator exists, and has no
 * link otherwise.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_FastShootBuff : Skill_SimpleUse
	{
		#region Constructor

		public Skill_FastShootBuff() { }

		public Skill_FastShootBuff(SkillData _data)
				: base(_data) { }

		#endregion

		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator playerOperator = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(_data.User);
			Transform linkTransform = (playerOperator == null) ? null : playerOperator.EffectPt.EffectLight01;
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(
					_data.User, _data.Pos, _data.Rot, _data.SkillData, linkTransform, SkillEffectType.Use, "effect/skill_effect");
		}
	}
}
