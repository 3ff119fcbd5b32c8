/*
 * Fires a ray-type bullet from the pose in the use data, then points it at the first collider that
 * a physics raycast finds along the same direction. The constructor makes this a drag-button skill
 * that blocks other actions for 1.0. It also replaces the linear-shoot speed and lifetime values.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>诱敌陷阱</summary>
    public class Skill_Allure : Skill_LinearShoot
    {
        public Skill_Allure() { }
        public Skill_Allure(SkillData _data)
            : base(_data)
        {
            mTriggerType = SkillData.TriggerType.DragButton;
            mIsOtherActionBlockUse = true;
            mAniBlockTime = 1.0f;
        }

        /// <summary>
        /// Fixed launch speed of 100 and lifetime of 10, replacing the linear-shoot base values.
        /// </summary>
        protected override float mInitSpeed { get { return 100; } }
        protected override float mLifeTime { get { return 10; } }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            var bullet = SkillManager.Instance.ImmediateAttack(_data.User, _data.SkItemID, _data.SkillData.Id,
                _data.Pos, _data.Rot,
                _data.SkillData, ShootType.Ray, _data.WeaponIndex, "effect/gun_effect");
            if (bullet != null)
            {
                var rayUnit = bullet as RayBulletUnit;
                if (rayUnit != null)
                {
                    // The ray uses the same position and rotation as the bullet and the hit-layer
                    // mask for this user and skill, so the destination lies on the bullet's own
                    // path.
                    int hitLayer = AttackManager.Instance.GetSkillHitLayer(_data.User, _data.SkillID);
                    Ray _ray = new Ray(_data.Pos, _data.Rot * Vector3.forward);

                    RaycastHit _hitInfo;
                    if (Physics.Raycast(_ray, out _hitInfo, int.MaxValue, hitLayer))
                    {
                    }

                    rayUnit.SetDestination(_hitInfo);
                }
            }
        }
    }
}
