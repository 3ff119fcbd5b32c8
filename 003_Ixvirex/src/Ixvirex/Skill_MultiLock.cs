/*
 * A hold-trigger skill whose use transform is the weapon's active shoot point, read once at
 * construction. PerformSkillEffect spawns the skill item from the received UseSkillData.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_MultiLock : Skill_HoldTrigger
	{
		public Skill_MultiLock() { }
		public Skill_MultiLock(SkillData _data) : base(_data)
		{
			mUseTrans = CharacterStatus.Instance.GetWeaponOperator(mUser).GetUsingShootPoint();
		}
		
		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillManager.Instance.CreateSkillItem(
				_data.User,
				_data.SkItemID,
				_data.Pos,
				_data.Rot,
				_data.SkillData,
				_data.WeaponIndex,
				_data.IsServerObject,
				0
			);
		}
		
	}
}
