/*
 * A visual tracer that flies from its spawn point toward a target point at a fixed speed and snaps
 * onto the target instead of overshooting. Respawn schedules a despawn after m_DespawnTime.
 * SetDestination starts the flight with the bullet model at zero scale. The model's scale is
 * restored mBulletScaleTime seconds after respawn, and it is shown only while moving.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// 彈藥(射線型)
    /// </summary>
    public class RayBulletUnit : BulletBaseUnit
    {
        [SerializeField]
        private GameObject m_Bullet;
        [SerializeField]
        private float m_DespawnTime = 1.5f;
        private bool mCanMove;
        private Vector3 mHitPoint = Vector3.zero;
        /// <summary>
        /// Units per second.
        /// </summary>
        private float mMoveSpeed = 200f;
        /// <summary>
        /// The model's authored scale, captured in Awake so it can be restored after SetDestination
        /// zeroes it.
        /// </summary>
        private Vector3 mOriBulletScale = Vector3.one;
        private float mBulletScaleTime = 0.02f;

        public void SetDestination(Vector3 _pos)
        {
            this.mHitPoint = _pos;
            this.mCanMove = true;
            if (m_Bullet != null)
            {
                m_Bullet.SetActive(this.mCanMove);
                m_Bullet.transform.localScale = Vector3.zero;
            }
        }

        public void SetDestination(RaycastHit _hitResult)
        {
            if (_hitResult.collider != null)
            {
                this.mHitPoint = _hitResult.point;
            }
            else
            {
                // When nothing was hit, the target is placed 100 units straight ahead.
                Ray _ray = new Ray(this.transform.position, this.transform.forward);
                this.mHitPoint = _ray.GetPoint(100f);
            }
            this.mCanMove = true;
            if (m_Bullet != null)
            {
                m_Bullet.SetActive(this.mCanMove);
                m_Bullet.transform.localScale = Vector3.zero;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_Bullet != null)
                mOriBulletScale = m_Bullet.transform.localScale;
        }

        public override void Respawn()
        {
            base.Respawn();
            // The bullet waits for SetDestination before it moves.
            this.mCanMove = false;
            Invoke("Despawn", m_DespawnTime);

            Invoke("SetBulletOriScale", mBulletScaleTime);
        }

        public override void Despawn()
        {
            CancelInvoke();
            base.Despawn();
        }

        protected override void Update()
        {
            base.Update();
            if (this.mCanMove)
            {
                Ray _ray = new Ray(this.transform.position, this.transform.forward);
                Vector3 _nextPoint = _ray.GetPoint(this.mMoveSpeed * Time.deltaTime);
                // A negative dot means the next step would pass the target. At 200 units per
                // second and 60 fps a step is about 3.3 units, so a target 2 units ahead flips the
                // direction and the bullet snaps onto it.
                if (Vector3.Dot(this.transform.forward, (this.mHitPoint - _nextPoint).normalized) < 0f)
                {
                    this.mCanMove = false;
                    this.transform.position = this.mHitPoint;
                }
                else
                {
                    this.transform.position = _nextPoint;
                }
            }
            // This hides the model once the bullet arrives.
            if (m_Bullet != null)
                m_Bullet.SetActive(this.mCanMove);
        }

        void SetBulletOriScale()
        {
            if (m_Bullet != null)
                m_Bullet.transform.localScale = mOriBulletScale;
        }
    }
}
