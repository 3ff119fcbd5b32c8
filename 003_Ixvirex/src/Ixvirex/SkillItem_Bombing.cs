/*
 * Runs a bombing skill item that sits on its owner's body, shows a target area and fires its
 * missiles one at a time. SetData counts the missiles in m_MissileList, turns RawData.作用間隔 into
 * the gap between shots, shows every missile and sets up the area. Each frame UpdateBombing counts
 * that gap down, and for the local player UpdateAttack sends a shot request toward the current
 * target. Shot turns a shot into a bullet: it hides one missile, lowers mMissileCount and sets HP
 * to 0 after the last one. When the item is made to despawn early, MissilefinalAttack sends one
 * more shot for each missile still shown and then hides the area.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex
{
    public class SkillItem_Bombing : SkillItem_SearchTarget
    {
        [SerializeField]
        Transform[] m_MissileList;
        [SerializeField]
        Transform m_Area;
        [SerializeField]
        string m_BulletEffectName;

        /// <summary>
        /// Missiles not yet used. It starts at m_MissileList.Length and drops by one on each Shot;
        /// UpdateBombing stops sending requests at zero.
        /// </summary>
        int mMissileCount;

        /// <summary>
        /// Seconds left before the next shot request. Starting at 0 lets the first request go out
        /// on the first frame that has a target.
        /// </summary>
        float mAttackGapNow = 0f;
        float mTimeInterval;

        //動畫
        Animator mAni;
        CharacterOperator mUserOp;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            if (mAni == null)
                mAni = this.gameObject.GetComponent<Animator>();

            mContinueSearchTarget = true;

            mUserOp = CharacterStatus.Instance.GetPlayerOperator(UserID);
            mMissileCount = m_MissileList.Length;
            // Scales RawData.作用間隔 by 0.001 for the timers, which count in seconds; a value of 400
            // gives a 0.4 s gap.
            mTimeInterval = this.RawData.作用間隔 * 0.001f;
            // The despawn delay allows one gap per missile, e.g. 0.4 s × 6 missiles = 2.4 s.
            mDespawnDelayTime = mTimeInterval * mMissileCount;
            // Shows every missile again here, because MissileCompute hides one per shot.
            foreach(var missile in m_MissileList)
            {
                missile.gameObject.SetActive(true);
            }

            SetArea();
        }

        protected override void Update()
        {
            base.Update();

            // Moves the item onto the owner's body point every frame, so shots start from there.
            if (mUserOp != null)
                this.transform.position = mUserOp.RoleBodyPt.position;

            UpdateBombing();
        }

        public override EntityBulletUnit Shot(SkillShotDetail _shotDetail)
        {
            // Hides one missile before the count drops: the one nearest the target, or the first
            // still shown when there is no target.
            MissileCompute();
            mMissileCount--;
            EntityBulletUnit bullet = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_BulletEffectName, _shotDetail.Pos, Quaternion.LookRotation(_shotDetail.Dir)) as EntityBulletUnit;

            // After the last missile HP is set to 0, and UpdateBombing returns early from then on.
            if (mMissileCount <= 0)
                SetHP(0f);

            return bullet;
        }

        //強制關閉出現最後一發子彈
        public override void DelayDespawn()
        {
            // Starts the final-shot coroutine before the base despawn runs, so the missiles still
            // shown can be sent.
            StartCoroutine(MissilefinalAttack());
            base.DelayDespawn();
        }

        protected override bool TestTarget(ILockableTarget _target)
        {
            // Invincible or stealthed targets are turned down before the base checks, so the
            // search passes over them.
            if (MonoSingletonBase<CharacterStatus>.Instance.IsInvincible(_target.TargetID()))
                return false;
            if (MonoSingletonBase<CharacterStatus>.Instance.HasBuff(_target.TargetID(), BuffStatus.Stealth))
                return false;

            return base.TestTarget(_target);
        }

        IEnumerator MissilefinalAttack()
        {
            //最後一發必須等另外四發擊發後才能召喚
            if (mMissileCount > 0)
            {
                // One shot per missile still shown, one per interval.
                int shotsLeft = 0;
                // Counts the missiles still active rather than reading mMissileCount.
                foreach (var missile in m_MissileList)
                    if (missile.gameObject.activeInHierarchy)
                        shotsLeft++;
                for (int i = 0; i < shotsLeft; i++)
                {
                    {
                        // Only the local player's item sends shots, but every copy still waits out
                        // each gap before it hides the area.
                        if (mController == emControlMaster.MePlayer)
                        {
                            //避免死亡時仍在發射導致crash
                            if (!MonoSingletonBase<CharacterStatus>.Instance.IsMineAlive())
                                yield break;
                            // Aims from the item toward AttackManager.AimHitPoint, not toward a
                            // locked target.
                            var targetDir = MonoSingletonBase<AttackManager>.Instance.AimHitPoint - transform.position;
                            MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, this.gameObject.transform.position, targetDir, SkillID, ShootType.EntityBullet, WeaponIndex);
                        }

                        yield return new WaitForSeconds(mTimeInterval);
                    }
                }
            }

            // Hides the area after the remaining shots, and also straight away when mMissileCount
            // was already zero.
            m_Area.gameObject.SetActive(false);

            yield return null;
        }

        void SetArea()
        {
            // The area stays hidden by default and is shown only for the local player's item.
            m_Area.gameObject.SetActive(false);
            if (mController != emControlMaster.MePlayer)
                return;

            m_Area.gameObject.SetActive(true);
            Vector3 areaPos = m_Area.position;
            // Sets the area's world height to 0.2 and keeps its x and z.
            areaPos.y = 0.2f;
            m_Area.position = areaPos;
            // Scales x and z to twice RawData.偵測半徑, so a value of 5 gives 10 × 10.
            float dis = this.RawData.偵測半徑 * 2;
            m_Area.localScale = new Vector3(dis, 1f, dis);
        }

        /// <summary>
        /// Finds the shown missile closest to the target's body and hides it. Because the test is
        /// &lt;=, a later missile at the same distance wins.
        /// </summary>
        void MissileCompute() {
            Transform missile = null;
            float LastDistance = float.MaxValue;

            foreach (var m in m_MissileList) {

                if (!m.gameObject.activeInHierarchy)
                    continue;

                //避免目標已經死亡，目標為找不到實體的TargetID
                if (AttackTarget == null)
                {
                    // With no target, the first missile still shown is hidden and the loop ends.
                    m.gameObject.SetActive(false);
                    break;
                }

                float F = Vector3.Distance(m.position, AttackTarget.TargetBody().position);
                if (F <= LastDistance) {
                    LastDistance = F;
                    missile = m;


                }

            }

            // If every missile is already hidden, nothing changes.
            if (missile != null)
            {
                missile.gameObject.SetActive(false);
            }

        }

        void UpdateBombing() {
            if (HP <= 0)
                return;

            if (mMissileCount <= 0)
                return;

            SearchTarget();
            // The gap stops at 0, so waiting a long time without a target does not store up extra
            // shots.
            mAttackGapNow = Mathf.Max(0, mAttackGapNow - Time.deltaTime);


            if (mAttackGapNow <= 0 && AttackTarget != null) {
                UpdateAttack();
                // The gap resets after each request, even when UpdateAttack returned early because
                // the item is not the local player's.
                mAttackGapNow = mTimeInterval;
            }
        }

        void UpdateAttack() {
            if (mController != emControlMaster.MePlayer)
                return;

            //避免死亡時仍在發射導致crash
            if(!MonoSingletonBase<CharacterStatus>.Instance.IsMineAlive())
            {
                // Setting HP to 0 ends any further attempts, since UpdateBombing returns once HP
                // is 0.
                SetHP(0);
                return;
            }

            // Aims 0.5 below the target body's position, then turns that point into a direction
            // from the item.
            var targetDir = AttackTarget.TargetBody().position;
            targetDir.y -= 0.5f;
            targetDir = targetDir - transform.position;
            MonoSingletonBase<SkillManager>.Instance.SendSkillShoot(UserID, SkillItemRID, this.gameObject.transform.position, targetDir, SkillID, ShootType.EntityBullet, WeaponIndex);
        }
    }
}
