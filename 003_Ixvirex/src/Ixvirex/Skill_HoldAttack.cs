/*
 * A hold-triggered skill that takes its use transform from the shoot point the user's weapon has
 * in use at construction. On perform, it creates the skill item from the sent data.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_HoldAttack : Skill_HoldTrigger
	{
		#region Constructor

		public Skill_HoldAttack() { }

		public Skill_HoldAttack(SkillData _data)
				: base(_data)
		{
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetWeaponOperator(mUser).GetUsingShootPoint();
		}

		#endregion

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);
		}
	}
}
