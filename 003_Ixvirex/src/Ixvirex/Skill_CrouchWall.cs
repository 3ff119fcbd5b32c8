/*
 * Finds a floor point just past a short clear space in front of the player. CanUseSkill probes
 * forward and then down and caches that point, which the role action then uses. Playing the action
 * first sends an explosion-sphere skill shot at the point. After 0.1 it sends the use request
 * there with the player's rotation, and the received request spawns a skill item. CanUseSkill must
 * succeed before the action so that the cached point is current.
 */
using System.Collections;
using UnityEngine;
namespace Ixvirex
{
    /// <summary>下蹲墙面</summary>
    public class Skill_CrouchWall : Skillbase
    {
        private RaycastHit mSkillHitInfo;
        /// <summary>
        /// Written only by a successful CanUseSkill, and read later by the role action and by the
        /// delayed send.
        /// </summary>
        private Vector3 mSkillHitPos;
        private int mDetectLayer;
        private float mDetectDisForward = 0.75f;
        private float mDetectDisDown = 2.0f;

        public Skill_CrouchWall() { }
        public Skill_CrouchWall(SkillData _data)
            : base(_data)
        {
            mIsOtherActionBlockUse = true;
            mAniBlockTime = 1.0f;
            mDetectLayer = LayerManager.AttackHitLayer | LayerManager.PlayerLayer | LayerManager.PlayerSkillItemLayer;

            mUseTrans = CharacterStatus.Instance.GetPlayerObj(mUser).transform;
        }

        public override bool CanUseSkill()
        {
            if (!base.CanUseSkill())
            {
                return false;
            }
            // The forward probe starts 0.8 above the player's transform; any attack, player or
            // skill-item collider within 0.75 ahead blocks use.
            Ray toRay = new Ray(mUseTrans.position + new Vector3(0, 0.8f, 0), mUseTrans.forward);
            if (Physics.Raycast(toRay, mDetectDisForward, mDetectLayer))
            {
                return false;
            }
            // From the end of the forward probe, casts 2.0 downward against obstacles only; if
            // there is no floor in that range, the skill cannot be used.
            if (Physics.Raycast(toRay.GetPoint(mDetectDisForward), Vector3.down, out mSkillHitInfo,
                mDetectDisDown, LayerManager.ObstacleLayer))
            {
                // For example, a floor hit at y 3 with OffsetY 0.5 gives a use point at y 3.6.
                mSkillHitPos = mSkillHitInfo.point + new Vector3(0, 0.1f + SData.OffsetY, 0);
                return true;
            }
            return false;
        }

        protected override void RolePlaySkillAction()
        {
            base.RolePlaySkillAction();
            //命中暂定
            SkillManager.Instance.SendSkillShoot(CharacterStatus.Instance.MinePlayerID, 0, mSkillHitPos, Vector3.forward,
                SData.SkillID, ShootType.Explosion_Sphere, mWeaponIndex);

            Undead.StartCo(DelayUseSkill_co());
        }

        public override void PerformSkillEffect(UseSkillData _data)
        {
            SkillManager.Instance.CreateSkillItem(_data.User, _data.SkItemID,
                _data.Pos, _data.Rot,
                _data.SkillData, _data.WeaponIndex, _data.IsServerObject);
        }

        //--------------------
        private IEnumerator DelayUseSkill_co()
        {
            //等墙面碎成动画
            yield return new WaitForSeconds(0.1f);

            // Runs 0.1 after the shot and reuses the cached point, but takes the transform's
            // rotation at this later moment.
            SendUseSkill(mSkillHitPos, mUseTrans.rotation);
        }
    }
}
