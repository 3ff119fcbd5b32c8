/*
 * Thrown-skill base driven by dragging the button. While the button is held and the skill is
 * usable, a trajectory line is spawned once and refreshed from the camera pitch and throw
 * position. On release it is despawned. RolePlaySkillAction sends the stored position and angle.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 投射類技能範本
	/// </summary>
	public abstract class Skill_Grenade : Skillbase
	{
		private ThrowLine mThrowLine;

		private Quaternion mUseAngle;
		private Vector3 mUsePos;

		public Skill_Grenade()
		{

		}

		public Skill_Grenade(SkillData _data) : base(_data) 
		{
			mTriggerType = SkillData.TriggerType.DragButton;
			mIsOtherActionBlockUse = true;
			mAniBlockTime = 1;
		}

		protected override void RolePlaySkillAction()
		{
			base.RolePlaySkillAction();

			// When the local player's frame is not IsAgainst, the aim is refreshed before sending.
			// Otherwise the last values stored by UpdateSkill are sent.
			if (! MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID].Frame.IsAgainst)
			{
				RefreshThrowData ();
			}
			SendUseSkill(mUsePos, mUseAngle, null);
		}

		public override void UpdateSkill()
        {
            base.UpdateSkill();

	        if (mIsPressingButton && CanUseSkill())
	        {
		        if (mThrowLine == null)
		        {  
                    mThrowLine = SpawnManager.Instance.SpawnUnit("effect/other_effect", "ThrowLine01", Vector3.zero, Quaternion.identity, null, 30f) as ThrowLine;
                }
                if (mThrowLine == null) return;

                RefreshThrowData ();
		        // Lifetime is Length / Speed; for example, length 20 at speed 10 gives 2 seconds.
		        // Gravity is fixed at -9.8.
		        Vector3 velocity = mUseAngle * Vector3.forward * SData.Speed;

				mThrowLine.SetThrowLine(mUsePos, mUseTrans.rotation, velocity, SData.Length/SData.Speed, -9.8f);
	        }
            else if (mThrowLine != null)
	        {
		        mThrowLine.Despawn();
                mThrowLine = null;
            }
        }

        void RefreshThrowData ()
        {
             // A negative X rotation of StartAngle pitches the launch direction above the camera's
             // view direction.
             mUseAngle = MonoSingletonBase<CameraControlManager>.Instance.MainCamTrans.rotation * Quaternion.Euler(new Vector3(-SData.StartAngle, 0 ,0));
             mUsePos = MonoSingletonBase<AttackManager>.Instance.GetMyThrowPos();
        }
	}
}
