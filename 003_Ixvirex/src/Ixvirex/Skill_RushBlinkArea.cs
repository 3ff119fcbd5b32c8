/*
 * A Skill_SimpleUse skill that spawns the received skill item. Its use transform is switched to
 * the effect root only when mMyOperator is non-null after the base constructor runs.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_RushBlinkArea : Skill_SimpleUse
	{
		public Skill_RushBlinkArea() { }
		public Skill_RushBlinkArea(SkillData _data) : base(_data)
		{
			if(mMyOperator != null)
				mUseTrans = mMyOperator.EffectPt.Root;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos, _data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
		}
		
	}
}
