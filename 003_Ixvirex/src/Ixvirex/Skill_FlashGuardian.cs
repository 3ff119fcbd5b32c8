/*
 * A click-or-self skill that sends the local player's ID, plus the locked target's ID when one is
 * locked. On the target event it moves the user beside the first live, non-local player in the
 * returned list. OnSkillTarget is subscribed to SkillManager's target event in the constructor and
 * removed in ReleaseSkill. It picks that player, stores it in mMoveTarget and asks for a path to a
 * point 1.5 behind it. OnPathComplete then sets the user's position and facing. PerformSkillEffect
 * plays the Use effect at once and again 0.2 seconds later at the user's effect root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Ixvirex
{
	public class Skill_FlashGuardian : Skill_ClickSelfSelect
	{
		#region Variable

		private ILockableTarget mMoveTarget;
		private Vector3 mEndPos = Vector3.zero;

		#endregion

		#region Constructor

		public Skill_FlashGuardian() { }

		public Skill_FlashGuardian(SkillData _data)
				: base(_data)
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			SkillManager.Event_UseSkillTarget += OnSkillTarget;
			mUseTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(mUser).EffectPt.Root;
		}

		#endregion

		#region IUseSkill Implementation

		protected override bool SendUseSkillTargets()
		{
			List<int> targetList = new List<int>();
			// Self-use sends only the local player's ID. A locked target sends two IDs, with the
			// local player first. With neither, nothing is sent and false is returned.
			if (mIsSelfUse)
				targetList.Add(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);
			else if (mLockTarget != null)
			{
				targetList.Add(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);
				targetList.Add(mLockTarget.TargetID());
			}
			else return false;

			SendUseSkill(mUseTrans.position, mUseTrans.rotation, targetList.ToArray());
			return true;
		}

		public override void ReleaseSkill()
		{
			base.ReleaseSkill();
			SkillManager.Event_UseSkillTarget -= OnSkillTarget;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(
					_data.User, _data.Pos, _data.Rot, _data.SkillData, null, SkillEffectType.Use, "effect/skill_effect");

			// The camera effect runs only for the owner and only when more than one target ID came
			// back, which matches the two-ID locked-target list built above.
			if (GameLogic.IsMaintainByMine(_data.User) && _data.TargetRID != null && _data.TargetRID.Length > 1)
			{
				MonoSingletonBase<CameraControlManager>.Instance.TempCloseLock(0.5f);
				MonoSingletonBase<CameraControlManager>.Instance.SpecialSkillCam(0.5f, 0f, -0.05f);
			}

			MonoSingletonBase<SkillManager>.Instance.StartCoroutine(AnotherEffect_co(_data));
		}

		private IEnumerator AnotherEffect_co(UseSkillData _data)
		{
			yield return new WaitForSeconds(0.2f);

			if (!MonoSingletonBase<CharacterStatus>.Instance.IsPlayerAlive(_data.User))
				yield break;
			CharacterOperator player = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerOperator(_data.User);
			MonoSingletonBase<SkillManager>.Instance.CreateSimpleEffect(_data.User, player.EffectPt.Root.position,
					player.EffectPt.Root.rotation, _data.SkillData, null, SkillEffectType.Use, "effect/skill_effect");
		}

		#endregion

		#region Event Handler

		private void OnSkillTarget(int _rid, string _skillID, int[] _targets)
		{
			if (_rid != mUser || _skillID != SData.SkillID)
				return;
			for (int i = 0; i < _targets.Length; i++)
			{
				// Null entries, the local player and dead players are skipped. The loop stops at
				// the first usable player, so a list holding only the local player moves nobody.
				CharacterStatus.PlayerStatus target = MonoSingletonBase<CharacterStatus>.Instance.Table[_targets[i]];
				if (target == null)
					continue;
				if (target.IsMine)
					continue;
				if (!target.IsAlive)
					continue;
				mMoveTarget = target;
				GameObject myObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
				Vector3 startPos = myObj.transform.position;

				GameObject targetObj = mMoveTarget.TargetGameObj();
				// The end point is 1.5 behind the target along its local back axis. For example, a
				// target at (2,0,2) facing -X gives (3.5,0,2).
				mEndPos = targetObj.transform.position + (targetObj.transform.rotation * new Vector3(0f, 0f, -1.5f));
				MonoSingletonBase<SkillManager>.Instance.SeekPath(startPos, mEndPos, OnPathComplete);
				break;
			}
		}

		private void OnPathComplete(Path _path)
		{
			if (_path.error)
			{
				LoggerBase<Dean>.Warning(new object[] { string.Format("{0} 技能尋路異常!!!", SData.SType) });
			}
			if (mMoveTarget != null && mMoveTarget.IsTargetAlive())
			{
				GameObject myObj = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(mUser);
				Transform targetTrans = mMoveTarget.TargetGameObj().transform;

				Vector3 endPos = (_path.error) ? Vector3.zero : _path.vectorPath[_path.vectorPath.Count - 1];
				// Pathfinding can fail, or the path can end more than 3 from mEndPos, for example
				// 4 away. In either case the user is placed 0.5 from the target toward the user's
				// current position.
				if (Vector3.Distance(endPos, mEndPos) > 3f || _path.error)
				{
					Ray ray = new Ray(targetTrans.position, myObj.transform.position - targetTrans.position);
					endPos = ray.GetPoint(0.5f);
				}

				myObj.transform.position = endPos;
				Vector3 lookDir = targetTrans.position - endPos;
				// Dropping y keeps the user turned only around the vertical axis.
				lookDir.y = 0f;
				myObj.transform.rotation = Quaternion.LookRotation(lookDir);
			}
		}

		#endregion
	}
}
