/*
 * A drag-button skill that locks onto one target, sends its use with that single target's ID, and
 * later spawns a skill item that carries the target IDs sent back. CheckTargetValid filters
 * candidates by life, body, Stealth and Invincible_Lv3 buffs, camera facing, line of sight,
 * detection radius and nearness, keeping the closest distance so far in mMinDis. UseSkill rechecks
 * the locked target before sending.
 */
using UnityEngine;

namespace Ixvirex
{
	public class Skill_Detention : Skill_PlayerSelect
	{
		#region Constructor

		public Skill_Detention() { }

		public Skill_Detention(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			// UseSkill reads the position and rotation it sends from this transform.
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(mUser).RoleLookPt;
			mTargetTrans = mMyOperator.transform;
		}

		#endregion

		#region IUseSkill Implementation

		protected override void UseSkill()
		{
			if (mLockTarget == null || !mLockTarget.IsTargetAlive())
				return;
			// A target that gained Stealth after it was locked is dropped here, so no use is sent.
			if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(mLockTarget.TargetID(), BuffStatus.Stealth))
				return;
			base.UseSkill();
			var targetList = new System.Collections.Generic.List<int>();
			targetList.Add(mLockTarget.TargetID());
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, targetList.ToArray());
		}

		protected override bool CheckTargetValid(ILockableTarget _target)
		{
			if (!_target.IsTargetAlive())
				return false;
			if (_target.TargetBody() == null)
				return false;
			if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(_target.TargetID(), BuffStatus.Stealth) ||
					MonoSingletonBase<CharacterStatus>.Instance.HasBuff(_target.TargetID(), BuffStatus.Invincible_Lv3))
				return false;

			Vector3 targetPosition = _target.TargetBody().position;
			Transform mainCamTrans = MonoSingletonBase<CameraControlManager>.Instance.MainCamTrans;
			Vector3 targetDir = (targetPosition - mMyOperator.RoleBodyPt.transform.position).normalized;
			// The check compares camera forward with the direction from the user's body to the
			// target. A dot product below 0.85, about 31.8 degrees off-axis, rejects the
			// candidate.
			if (Vector3.Dot(mainCamTrans.forward, targetDir) < 0.85f)
				return false;

			// Any DefaultLayer collider between the camera and the target blocks selection.
			if (Physics.Linecast(mainCamTrans.position, targetPosition, LayerManager.DefaultLayer))
				return false;

			float distance = Vector3.Distance(mMyOperator.RoleBodyPt.transform.position, targetPosition);
			if (distance > SData.DetectRadius)
				return false;

			// A candidate passes only if it is no farther than the nearest one accepted so far.
			// For example, after a target at 8 is kept, one at 10 fails, while one at 6 passes and
			// lowers mMinDis to 6.
			if (distance > mMinDis)
				return false;
			mMinDis = distance;
			return true;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			SkillItemBase item = MonoSingletonBase<SkillManager>.Instance.CreateSkillItem(
					_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0f);
			// TargetRID is copied only when both the created item and the ID array exist.
			if (item != null && _data.TargetRID != null)
				item.TargetRID = _data.TargetRID;
		}

		#endregion
	}
}
