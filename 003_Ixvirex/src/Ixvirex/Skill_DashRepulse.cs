/*
 * Dash skill like the charge, spawning a skill item from the sent use-transform pose. It is
 * refused unless the local player stands, and also while climbing in the ClimbF state. Using it
 * blocks other actions, closes the camera lock and starts a special skill camera, all tied to
 * AliveTime.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>击飞玩家</summary>
    public class Skill_DashRepulse : Skillbase
    {
        public Skill_DashRepulse() { }
        public Skill_DashRepulse(SkillData _data)
            : base(_data)
        {
            mIsOtherActionBlockUse = true;
            // Same block rule as the charge: AliveTime 1500 gives 1.5 + 1.0 = 2.5.
            mAniBlockTime = ((float)SData.AliveTime) * 0.001f + 1.0f;
        }

        protected override void UseSkill()
        {
            base.UseSkill();
            SendUseSkill(mUseTrans.position, mUseTrans.rotation);

            CameraControlManager.Instance.TempCloseLock(SData.AliveTime);
            // Both camera calls take the raw AliveTime; the special camera also receives two
            // values of 0.15.
            CameraControlManager.Instance.SpecialSkillCam(SData.AliveTime, 0.15f, 0.15f);
        }

        public override bool CanUseSkill()
        {
            if (!base.CanUseSkill())
            {
                return false;
            }
            if (CharacterStatus.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand)
            {
                return false;
            }
            // Standing is not enough on its own: the ClimbF action state also refuses use.
            if (CharacterStatus.Instance.GetLocalPlayerActionState() == Role.ActionState.ClimbF)
            {
                return false;
            }

            return true;
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
