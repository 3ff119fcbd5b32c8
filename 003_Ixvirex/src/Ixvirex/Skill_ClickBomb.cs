/*
 * A two-stage skill. The first use throws a bomb item. While any item from this skill still
 * exists, the next use sends an RPC to all to kill the first item in the list instead of throwing
 * again. The throw-line preview is shown only before a bomb exists, and it uses SData.Speed and
 * SData.AliveTime.
 */
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex
{
    public class Skill_ClickBomb : Skillbase
    {
        /// <summary>
        /// True while this skill has at least one live item in its list.
        /// </summary>
        private bool mCanDynamite { get { return mSkillItemList.Count > 0; } }

        private ThrowLine mThrowLine;

        private Quaternion mUseAngle;

        public Skill_ClickBomb(SkillData _data)
            : base(_data)
        {
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID, _data.Pos, _data.Rot, _data.SkillData, _data.WeaponIndex, _data.IsServerObject, 0);
        }

        protected override void UseSkill()
        {
            if (mCanDynamite)
            {
                // The detonation path skips both base.UseSkill and SendUseSkill.
                GameNetwork.RPC("RPC_KillSkillItem", GSRPCMode.All, mSkillItemList[0].SkillItemRID);
            }
            else
            {
                base.UseSkill();
                SendUseSkill(mUseTrans.position, mUseAngle);
            }
        }

        public override void UpdateSkill()
        {
            base.UpdateSkill();

            // Refreshed every frame from the item list, so it changes as soon as a bomb is created
            // or removed.
            mIsCdBlockUse = !mCanDynamite;

            if (mIsPressingButton && !mCanDynamite && CanUseSkill())
            {
                // 顯示預測拋物線
                if (mThrowLine == null)
                {
                    mThrowLine = SpawnManager.Instance.SpawnUnit(AssetType.OtherEffect, "ThrowLine01", Vector3.zero, Quaternion.identity, null, 30.0f) as ThrowLine;
                }

                if (mThrowLine == null)
                {
                    return;
                }

                // The aim is computed only while previewing, so UseSkill sends the angle from the
                // last frame that showed the preview.
                mUseAngle = Quaternion.LookRotation((AttackManager.Instance.AimHitPoint - mUseTrans.position).normalized);
                Vector3 vec3Throw = mUseAngle * Vector3.forward * SData.Speed;
                mThrowLine.SetThrowLine(mUseTrans.position, mUseAngle, vec3Throw, SData.AliveTime, 0);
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
