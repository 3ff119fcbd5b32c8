/*
 * Skill that targets allies. A press shorter than 0.3 seconds targets the local player; a longer
 * press uses the locked target from the player-select base. Press time builds only while the
 * button is held, and it drops back to zero on any update without a press.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
	public abstract class Skill_ClickSelfSelect : Skill_PlayerSelect
	{
		private float mPressTime;
		private float mSelfTriggerTime = 0.3f;

		protected bool mIsSelfUse
		{
			// Because mPressTime is zero whenever the button is not held, this is also true while
			// idle.
			get { return mPressTime < mSelfTriggerTime; }
		}

		public Skill_ClickSelfSelect()
		{

		}
	
		public Skill_ClickSelfSelect(SkillData _data) : base(_data) 
		{
			mSelectGroup = emSelectGroup.Ally;
        }
		
		protected override void UseSkill ()
		{
			// If there is no valid target, base.UseSkill is skipped entirely.
			if (SendUseSkillTargets())
			{
				base.UseSkill();
			}
		}

		public override void UpdateSkill()
		{
			// Press time is updated before base.UpdateSkill, so base logic in the same frame sees
			// this frame's value.
			if (mIsPressingButton)
			{
				mPressTime += Time.deltaTime;
			}
			else
			{
				mPressTime = 0f;
			}
				
			base.UpdateSkill();
		}

		protected override bool CanSearchTarget()
		{
			// Target searching is off during the short-press window.
			if (mIsSelfUse)
				return false;

			return base.CanSearchTarget();
		}

		protected virtual bool SendUseSkillTargets()
		{
			List<int> targetIDs = new List<int>();
			if (mIsSelfUse)
			{
				targetIDs.Add(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID);
			}
			else if (mLockTarget != null)
			{
				targetIDs.Add(mLockTarget.TargetID());
			}
			else
				return false;

			SendUseSkill(mUseTrans.position, mUseTrans.rotation, targetIDs.ToArray());
			return true;
		}
	}
}
