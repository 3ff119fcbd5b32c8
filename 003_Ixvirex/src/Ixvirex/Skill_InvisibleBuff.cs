/*
 * Points the use transform at the operator's EffectPt.Root when an operator exists, and leaves
 * mUseTrans unchanged otherwise. On perform, it plays the Use effect at the sent pose, attached to
 * the user's root point if that operator is found.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_InvisibleBuff : Skill_SimpleUse
	{
		#region Constructor

		public Skill_InvisibleBuff() { }

		public Skill_InvisibleBuff(SkillData _data)
				: base(_data)
		{
			if (mMyOperator != null)
				mUseTrans = mMyOperator.EffectPt.Root;
		}

		#endregion

		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator playerOperator = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(_data.User);
			Transform linkTransform = (playerOperator == null) ? null : playerOperator.EffectPt.Root;
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(
					_data.User, _data.Pos, _data.Rot, _data.SkillData, linkTransform, SkillEffectType.Use, "effect/skill_effect");
		}
	}
}
