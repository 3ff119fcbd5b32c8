/*
 * A damage area that sticks to the owner's body point while it has HP. When this client controls
 * it, it sends a sphere explosion skill shot every 作用間隔 milliseconds. Death goes through the base
 * HP and lifetime rules with a 0.5 s despawn delay, and plays the FadeOut trigger first when the
 * animator has one.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 生成範圍內攻擊 
    /// 例如 迴旋斬
    /// </summary>
    public class SkillItem_AreaDamage : SkillItemBase
    {
        /// <summary>
        /// 計算出招時間
        /// </summary>
        private float mAttackGapNow;
        private Animator mAni;
        protected CharacterOperator mUserOp;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            if (mAni == null)
            {
                mAni = gameObject.GetComponent<Animator>();
            }
            
            mDespawnDelayTime = 0.5f;
            // May be null; Update then leaves the position where it is.
            mUserOp = CharacterStatus.Instance.GetPlayerOperator(UserID);
        }

        protected override void Update()
        {
            base.Update();

            if (HP <= 0f) 
            { 
                return; 
            }

            if (mUserOp != null)
            {
                transform.position = mUserOp.RoleBodyPt.position;
            }

            UpdateAttack();
        }

        public override void DelayDespawn()
        {
            if (mAni != null && mAni.ContainsParam("FadeOut", AnimatorControllerParameterType.Trigger))
            {
                mAni.SetTrigger("FadeOut");
            }
            base.DelayDespawn();
        }

        private void UpdateAttack()
        {
            // Remote copies never send shots; the controlling client does.
            if (mController == emControlMaster.None) 
            { 
                return; 
            }

            // A new instance starts at zero and fires on its first controlled frame; an interval
            // of 250 then spaces shots 0.25 s apart.
            mAttackGapNow = Mathf.Max(0f, mAttackGapNow - Time.deltaTime);

            if (mAttackGapNow <= 0f)
            {
                SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, transform.position, transform.forward, SkillID, ShootType.Explosion_Sphere, WeaponIndex);
                mAttackGapNow = RawData.作用間隔 * 0.001f;
            }
        }
    }
}
