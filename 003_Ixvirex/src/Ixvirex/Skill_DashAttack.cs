/*
 * Dash skill that sends the use transform's pose and spawns a skill item from the received pose.
 * It can only be used while the local player stands. While it runs, other actions are blocked and
 * the camera lock is briefly closed for the skill's AliveTime.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>冲锋玩家</summary>
    public class Skill_DashAttack : Skillbase
    {
        public Skill_DashAttack() { }
        public Skill_DashAttack(SkillData _data)
            : base(_data)
        {
            mIsOtherActionBlockUse = true;
            // AliveTime is scaled by 0.001 and one is added: AliveTime 2000 gives a block time of
            // 3.0.
            mAniBlockTime = ((float)SData.AliveTime) * 0.001f + 1.0f;
        }

        protected override void UseSkill()
        {
            base.UseSkill();
            SendUseSkill(mUseTrans.position, mUseTrans.rotation);

            // The camera gets the raw AliveTime, not the scaled value used for the block time.
            CameraControlManager.Instance.TempCloseLock(SData.AliveTime);
        }

        public override bool CanUseSkill()
        {
            if (!base.CanUseSkill())
            {
                return false;
            }
            if(CharacterStatus.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand)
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
