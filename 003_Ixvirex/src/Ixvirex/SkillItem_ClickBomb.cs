/*
 * A rocket-type skill object that sticks to a character it hits and then acts as a bomb. SetData
 * resets the hints and smoke and subscribes to role-kill events. OnTriggerEnterCallback picks the
 * hit character as AttackTarget, SetTarget recycles the flying bullet and switches to the attached
 * visuals, and Update keeps the object at the target's body. Despawn sends an explosion shoot
 * before it unsubscribes and hands over to the base class. Range hints are shown only when the
 * user is a teammate.
 */
using Pathfinding;
using UnityEngine;

namespace Ixvirex
{
    public class SkillItem_ClickBomb : SkillItem_Rocket
    {
        [SerializeField]
        private GameObject m_ExplosionRangeHint = null;
        [SerializeField]
        private GameObject m_LightFlash = null;
        [SerializeField]
        private ParticleSystem m_Smoke = null;
        /// <summary>
        /// Copy of the range hint, made once and reused across SetData calls; it is given a
        /// FollowRotation that tracks the main camera.
        /// </summary>
        private GameObject mAnotherRangeHint = null;

        public SkillItem_ClickBomb()
            : base()
        {
        }

        private void InitSetting()
        {
            // Both hints stay hidden and scaled to zero until the bomb attaches.
            if (m_ExplosionRangeHint != null)
            {
                m_ExplosionRangeHint.transform.localScale = Vector3.zero;
                m_ExplosionRangeHint.SetActive(false);

                if (mAnotherRangeHint == null)
                {
                    // The copy starts at the original's position and rotation and is then placed
                    // under the same parent.
                    mAnotherRangeHint = Instantiate(m_ExplosionRangeHint, m_ExplosionRangeHint.transform.position, m_ExplosionRangeHint.transform.rotation) as GameObject;
                    FollowRotation fr = mAnotherRangeHint.AddComponent<FollowRotation>();
                    fr.SetFollowTrans(Camera.main.transform);
                    mAnotherRangeHint.transform.parent = m_ExplosionRangeHint.transform.parent;
                }

                mAnotherRangeHint.SetActive(false);
            }

            if (m_LightFlash != null)
            {
                m_LightFlash.SetActive(false);
            }

            if (m_Smoke != null)
            {
                // The smoke emits while the bomb is in flight and is turned off when it attaches.
                m_Smoke.enableEmission = true;
            }
        }

        // 貼上後(物件變成炸彈後)的設置
        private void AttachSetting()
        {
            // The hint scale is the diameter: a radius of 3 gives a scale of 6.
            float range = RawData.影響半徑 * 2f;

            // The hints are shown only to players for whom the user counts as a teammate.
            if (m_ExplosionRangeHint != null && CharacterStatus.Instance.IsTeammate(UserID))
            {
                m_ExplosionRangeHint.transform.localScale = Vector3.one * range;
                m_ExplosionRangeHint.SetActive(true);
            }

            if (mAnotherRangeHint != null && CharacterStatus.Instance.IsTeammate(UserID))
            {
                mAnotherRangeHint.transform.localScale = Vector3.one * range;
                mAnotherRangeHint.SetActive(true);
            }


            if (m_LightFlash != null)
            {
                m_LightFlash.SetActive(true);
            }

            if (m_Smoke != null)
            {
                m_Smoke.enableEmission = false;
            }
        }

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            // Set after base.SetData, so it overrides the passed flag: it is true only in an
            // online game, and in that case trigger hits and kill events are ignored here.
            IsServerObject = (global::ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame);
            InitSetting();

            // Added on every SetData and removed in Despawn; a second SetData without a Despawn in
            // between would add the handler twice.
            CharacterStatus.Event_RoleKilled += OnRoleKilled;
        }

        protected override void Update()
        {
            base.Update();
            if (AttackTarget != null)
            {
                // Follows the target body's position every frame, but not its rotation.
                transform.position = AttackTarget.TargetBody().transform.position;
            }
        }

        protected override void OnTriggerEnterCallback(Collider _col)
        {
            int skillHitLayer = AttackManager.Instance.GetSkillHitLayer(UserID, SkillID);

            // The collider's layer bit must be in the hit mask; layer 9, for example, tests bit
            // 1<<9 = 512.
            if ((skillHitLayer & (1 << _col.gameObject.layer)) != 0 && !IsServerObject)
            {
                NetworkFrame hitLayer = _col.GetComponent<NetworkFrame>();
                // A collider without a NetworkFrame clears the target.
                AttackTarget = (hitLayer == null) ? null : CharacterStatus.Instance.Table[hitLayer.PlayerID];
            }
        }

        protected override void SetTarget(ILockableTarget _target)
        {
            base.SetTarget(_target);
            if (_target == null) return;
            // A null target returns after the base call; otherwise the bullet is recycled and the
            // attached look is switched on.
            mGrenadeBullet.Recycle();

            AttachSetting();
        }

        public override void Despawn()
        {
            // Instances whose controller is None do not send the explosion.
            if (mController != emControlMaster.None)
            {
                SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, this.transform.position, Vector3.up, SkillID, ShootType.Explosion_Sphere, WeaponIndex);
            }

            AttackTarget = null;

            CharacterStatus.Event_RoleKilled -= OnRoleKilled;
            base.Despawn();
        }

        private void OnRoleKilled(int _victim, int _murderer)
        {
            // Only the death of the current target counts, and only on a client-side object.
            if (!IsServerObject && AttackTarget != null && _victim == AttackTarget.TargetID())
            {
                // 如果玩家死亡了，那快速丟到一秒倒數
                SetHP(0.0f);
            }
        }
    }
}
