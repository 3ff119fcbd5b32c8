using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// Straight-shot base. It draws a trajectory with zero gravity from the use transform toward
	/// AttackManager's aim hit point, and subclasses can override the angle, speed and lifetime.
	/// </summary>
	public abstract class Skill_LinearShoot : Skillbase
	{
		private ThrowLine mThrowLine;

		protected virtual Quaternion mUseAngle
		{
			get { return Quaternion.LookRotation((MonoSingletonBase<AttackManager>.Instance.AimHitPoint - mUseTrans.position).normalized); }
		}

		protected virtual float mInitSpeed
		{
			get { return SData.Speed; }
		}
		protected virtual float mLifeTime
		{
			// For example, length 30 at speed 15 gives 2 seconds.
			get { return SData.Length / SData.Speed; }
		}

		public Skill_LinearShoot()
		{

		}
	
		public Skill_LinearShoot(SkillData _data) : base(_data)
		{
		}	
	
		public override void UpdateSkill()
		{
			base.UpdateSkill();

            // The preview is hidden while the sniper scope is on.
            if (mIsPressingButton && CanUseSkill() && !MonoSingletonBase<AttackManager>.Instance.IsSniperScopeOn)
			{
				if (mThrowLine == null)
				{
				    mThrowLine = SpawnManager.Instance.SpawnUnit("effect/other_effect", "ThrowLine01", Vector3.zero, Quaternion.identity, null, 30f) as ThrowLine;
				}
				
				if (mThrowLine == null)
					return;
				
				var velocity = mUseAngle * Vector3.forward * mInitSpeed;
				mThrowLine.SetThrowLine(mUseTrans.position, mUseAngle, velocity, mLifeTime, 0f);
			}
			else if (mThrowLine != null)
			{
				mThrowLine.Despawn();
				mThrowLine = null;
			}
		}
	}
}
