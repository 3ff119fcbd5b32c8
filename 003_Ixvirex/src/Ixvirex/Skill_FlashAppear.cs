/*
 * A drag-button skill that moves the user behind a locked target. UseSkill keeps the locked target
 * in mMoveTarget and sends the use. When SkillManager's use-skill event reports this user using
 * this skill, OnUseSkill asks for a path to a point 1.5 behind the target, and OnPathComplete
 * places and turns the user. PerformSkillEffect plays a Use effect at once and again 0.2 seconds
 * later. ReleaseSkill drops the event subscription made in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Ixvirex
{
	public class Skill_FlashAppear : Skill_PlayerSelect
	{
		#region Variable

		protected ILockableTarget mMoveTarget;
		protected Vector3 mEndPos = Vector3.zero;

		#endregion

		#region Constructor

		public Skill_FlashAppear() { }

		public Skill_FlashAppear(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser).transform;

			SkillManager.Event_SomebodyUseSkill += OnUseSkill;
		}

		#endregion

		#region IUseSkill Implementation

		protected override void UseSkill()
		{
			if (mLockTarget == null || !mLockTarget.IsTargetAlive())
				return;

			base.UseSkill();
			// mMoveTarget holds the target for the later event and path callbacks, which read it
			// instead of mLockTarget.
			mMoveTarget = mLockTarget;
			SendUseSkill(mUseTrans.position, mUseTrans.rotation, null);
		}

		public override void ReleaseSkill()
		{
			base.ReleaseSkill();
			SkillManager.Event_SomebodyUseSkill -= OnUseSkill;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(
					_data.User, _data.Pos, _data.Rot, _data.SkillData, null, SkillEffectType.Use, "effect/skill_effect");

			if (GameLogic.IsMaintainByMine(_data.User))
			{
				MonoSingletonBase<CameraControlManager>.Instance.TempCloseLock(0.5f);
				MonoSingletonBase<CameraControlManager>.Instance.SpecialSkillCam(0.5f, 0f, -0.05f);
			}

			// The second effect runs as a coroutine on SkillManager.
			MonoSingletonBase<SkillManager>.Instance.StartCoroutine(AnotherEffect_co(_data));
		}

		private IEnumerator AnotherEffect_co(UseSkillData _data)
		{
			yield return new WaitForSeconds(0.2f);

			// After the 0.2-second wait, a user who died in between gets no second effect.
			if (!MonoSingletonBase<CharacterStatus>.Instance.IsPlayerAlive(_data.User))
				yield break;
			Transform player = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(_data.User).transform;
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(
					_data.User, player.position, player.rotation, _data.SkillData, null, SkillEffectType.Use, "effect/skill_effect");
		}

		#endregion

		#region Event Handler

		private void OnUseSkill(int _rid, string _skillID, SkillType _type, int _skillItemID)
		{
			if (_rid != mUser || _skillID != SData.SkillID)
				return;
			if (mMoveTarget == null || !mMoveTarget.IsTargetAlive())
				return;

			GameObject myObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
			Vector3 startPos = myObj.transform.position;

			GameObject targetObj = mMoveTarget.TargetGameObj();
			// The end point is 1.5 units along the target's local back axis. For example, a target
			// at (0,0,0) facing +Z gives (0,0,-1.5).
			mEndPos = targetObj.transform.position + (targetObj.transform.rotation * new Vector3(0f, 0f, -1.5f));
			MonoSingletonBase<SkillManager>.Instance.SeekPath(startPos, mEndPos, OnPathComplete);
		}

		private void OnPathComplete(Path _path)
		{
			if (_path.error)
			{
				LoggerBase<Dean>.Warning(new object[] { "閃現技能尋路異常!!!" });
			}
			if (mMoveTarget != null && mMoveTarget.IsTargetAlive())
			{
				GameObject myObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
				Transform targetTrans = mMoveTarget.TargetGameObj().transform;

				// If pathfinding failed, or the path's last point is more than 3 from the wanted
				// end, the user is placed 0.5 from the target instead, on the line toward the
				// user's current position.
				Vector3 endPos = (_path.error) ? Vector3.zero : _path.vectorPath[_path.vectorPath.Count - 1];
				if (Vector3.Distance(endPos, mEndPos) > 3f || _path.error)
				{
					Ray ray = new Ray(targetTrans.position, myObj.transform.position - targetTrans.position);
					endPos = ray.GetPoint(0.5f);
				}

				myObj.transform.position = endPos;
				Vector3 lookDir = targetTrans.position - endPos;
				// Zeroing y gives a level facing toward the target, with no tilt.
				lookDir.y = 0f;
				myObj.transform.rotation = Quaternion.LookRotation(lookDir);
			}
		}

		#endregion
	}
}
