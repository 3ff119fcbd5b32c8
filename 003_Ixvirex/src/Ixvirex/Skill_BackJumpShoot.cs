/*
 * Fires a skill item from the use transform toward the aim point. Each UpdateSkill recomputes the
 * aim rotation. While the button is held, the skill can be used and the sniper scope is off, it
 * spawns or updates a throw-line preview; otherwise it despawns the preview. UseSkill sends the
 * stored position and rotation, and PerformSkillEffect creates the item from the data received.
 * Use is refused while the local role is in the AgainstL or AgainstR pose.
 */
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex
{
    public class Skill_BackJumpShoot : Skillbase
    {
        private ThrowLine mThrowLine;
        private Quaternion mUseAngle;

        public Skill_BackJumpShoot(SkillData _data)
            : base(_data)
        {
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0);
        }

        protected override void UseSkill()
        {
            base.UseSkill();

            SendUseSkill(mUseTrans.position, mUseAngle);
        }

        public override bool CanUseSkill()
        {
            if (CharacterStatus.Instance.GetRoleController().CurRolePose == Role.RolePose.AgainstL || CharacterStatus.Instance.GetRoleController().CurRolePose == Role.RolePose.AgainstR)
            {
                return false;
            }

            return base.CanUseSkill();
        }

        public override void UpdateSkill()
        {
            base.UpdateSkill();

            // The aim is updated every frame, even when the button is not pressed, so UseSkill
            // always sends the latest direction.
            mUseAngle = Quaternion.LookRotation((AttackManager.Instance.AimHitPoint - mUseTrans.position).normalized);

            if (mIsPressingButton && CanUseSkill() && !AttackManager.Instance.IsSniperScopeOn)
            {
                // 顯示預測拋物線
                if (mThrowLine == null)
                {
                    // Spawned once while the button is held and reused on later frames.
                    mThrowLine = SpawnManager.Instance.SpawnUnit(AssetType.OtherEffect, "ThrowLine01", Vector3.zero, Quaternion.identity, null, 30.0f) as ThrowLine;
                }

                // If the spawn failed, nothing is drawn this frame.
                if (mThrowLine == null)
                {
                    return;
                }

                // The preview uses a fixed speed of 100 and a fixed 10 for the next argument, not
                // values from the skill data.
                Vector3 vec3Throw = mUseAngle * Vector3.forward * 100;
                mThrowLine.SetThrowLine(mUseTrans.position, mUseAngle, vec3Throw, 10f, 0);
            }
            else
            {
                if (mThrowLine != null)
                {
                    mThrowLine.Despawn();
                    mThrowLine = null;
                }
            }
        }
    }
}
