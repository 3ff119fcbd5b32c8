/*
 * Performing plays the Use effect from skill_effect at the sent pose. The effect is tied to
 * EffectLight01 on the user's operator when that operator is found, and is left free when it is
 * missing.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_FirstKiss : Skill_SimpleUse
	{
		#region Constructor

		public Skill_FirstKiss() { }

		public Skill_FirstKiss(SkillData _data)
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
