/*
 * A drag-triggered Skill_LinearShoot skill that blocks other actions for 1.0 after use. It sends
 * its request from RolePlaySkillAction using mUseTrans's position and mUseAngle, and
 * PerformSkillEffect spawns the resulting skill item.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_StickyBomb : Skill_LinearShoot
	{
		public Skill_StickyBomb() { }
		public Skill_StickyBomb(SkillData _data) : base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mIsOtherActionBlockUse = true;
			mAniBlockTime = 1.0f;
		}
		
		public override bool CanUseSkill()
		{
			// The pose is checked before the base checks, so a player who isn't standing is
			// rejected without running them.
			if(CharacterStatus.Instance.GetLocalPlayerRolePose() != Ixvirex.Role.RolePose.Stand)
				return false;
			
			return base.CanUseSkill();
		}
		
		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();
			
			SendUseSkill(mUseTrans.position, mUseAngle, null);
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
