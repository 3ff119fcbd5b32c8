/*
 * Drag-button linear-shoot skill that can only be used while the local player stands, and that
 * blocks other actions for 1.0. After the role action plays, it sends a use request from the use
 * transform with an angle that is never tilted upward. The received request spawns a skill item at
 * the sent pose.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>黑洞</summary>
    public class Skill_BlackHole : Skill_LinearShoot
    {
        public Skill_BlackHole() { }
        public Skill_BlackHole(SkillData _data)
            : base(_data)
        {
            mTriggerType = SkillData.TriggerType.DragButton;
            mIsOtherActionBlockUse = true;
            mAniBlockTime = 1.0f;
        }
        protected override Quaternion mUseAngle
        {
            get
            {
                // Unity reports upward pitch as x between 270 and 360, so any x above 90 is
                // flattened to 0. For example, x = 330 becomes 0 and the item is sent level, while
                // x = 20 (aiming down) is kept.
                var angle = base.mUseAngle.eulerAngles;
                angle.x = angle.x > 90 ? 0 : angle.x;
                return Quaternion.Euler(angle);
            }
        }
        public override bool CanUseSkill()
        {
            // The stand check runs before the base checks, so any other pose refuses use at once.
            if (CharacterStatus.Instance.GetLocalPlayerRolePose() != Role.RolePose.Stand)
            {
                return false;
            }
            return base.CanUseSkill();
        }
        protected override void RolePlaySkillAction()
        {
            base.RolePlaySkillAction();

            SendUseSkill(mUseTrans.position, mUseAngle);
        }
        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }
    }
}
