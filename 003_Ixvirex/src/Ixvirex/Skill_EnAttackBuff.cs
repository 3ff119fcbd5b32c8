/*
 * Plays the skill's Use effect from the skill_effect bundle at the sent position and rotation. The
 * effect is attached to the user's EffectLight01 point when the user's operator is found, and is
 * left unattached otherwise.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_EnAttackBuff : Skill_SimpleUse
	{
		#region Constructor

		public Skill_EnAttackBuff() { }

		public Skill_EnAttackBuff(SkillData _data)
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
