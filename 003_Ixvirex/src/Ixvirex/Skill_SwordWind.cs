/*
 * A skill usable only while standing that blocks other actions for 1.0. It sends its use request
 * from RolePlaySkillAction at mUseTrans, and PerformSkillEffect spawns the received skill item.
 */
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex
{
	public class Skill_SwordWind : Skillbase
	{
		public Skill_SwordWind() { }
		public Skill_SwordWind(SkillData _data) : base(_data)
		{
			mIsOtherActionBlockUse = true;
			mAniBlockTime = 1.0f;
		}
		
		public override bool CanUseSkill()
		{
			if(base.CanUseSkill() == false)
				return false;
			
			if(CharacterStatus.Instance.GetLocalPlayerRolePose() != Ixvirex.Role.RolePose.Stand)
				return false;
			
			return true;
		}

		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();
			
			// LookRotation of the forward vector keeps the facing but rebuilds the rotation around
			// world up, which drops any roll on mUseTrans.
			SendUseSkill(mUseTrans.position, Quaternion.LookRotation(mUseTrans.forward), null);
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
