/*
 * Sets the use transform to the user's EffectPt.Root. When performed, it plays the Use effect from
 * skill_effect at the sent pose, attached to that root point when the user's operator is found and
 * unattached otherwise.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Fake : Skill_SimpleUse
	{
		#region Constructor

		public Skill_Fake() { }

		public Skill_Fake(SkillData _data)
				: base(_data)
		{
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(mUser).EffectPt.Root;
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
