/*
 * A laser beam that deals damage in one call and then stays visible for a short countdown.
 * FireAndDamage starts the countdown and places the end point by raycast. It then applies
 * sphere-ray damage whose length is the beam's current start-to-end distance. Every frame, Update
 * lowers the countdown and re-aims the end point. When the countdown reaches zero, the end point
 * collapses onto the origin, the renderer is hidden, and particle emission stops.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>
    /// 雷射光子彈
    /// </summary>
    public class LaserBeamBulletUnit : BulletBaseUnit
    {
        /// <summary>
        /// 特效最長播放時間
        /// </summary>
        [SerializeField]
        private float m_AutoDestroyTime = 0.3f;

        [SerializeField]
        private SkinnedMeshRenderer m_EffectRenderer;
        [SerializeField]
        private Transform m_EndPoint;
        [SerializeField]
        private ParticleSystem[] m_StartParticles;
        [SerializeField]
        private ParticleSystem[] m_EndParticles;


        /// <summary>
        /// Seconds of visibility left. It is clamped at zero, which means hidden.
        /// </summary>
        private float mLifeTimeNow = 0f;

        private int mDetectLayer = (int)LayerManager.LaserBeamLayer;

        public bool IsShowing
        {
            get { return mLifeTimeNow > 0f; }
        }

        public void FireAndDamage()
        {
            this.mLifeTimeNow = m_AutoDestroyTime;
            m_EffectRenderer.enabled = true;
            this.SetParticleOpen(true);
            // This must run before the damage call, because the damage length is measured to
            // m_EndPoint. A hit 40 units away gives a 40-unit damage ray. A miss gives 250.
            this.UpdateEndPos();
            AttackManager.Instance.CalculateDamage_SphereRay(this.mInfo.ShooterPlayerID, mWeaponIndex, this.mData.ID, mSource, this.transform.position, this.transform.forward, this.mData.CapRadius, Vector3.Distance(this.transform.position, m_EndPoint.position));
        }

        public void Close()
        {
            // Zeroing the countdown lets the next Update hide the beam.
            this.mLifeTimeNow = 0f;
        }

        protected override void Update()
        {
            base.Update();
            this.mLifeTimeNow = Mathf.Max(0, mLifeTimeNow - Time.deltaTime);
            this.UpdateEndPos();
        }

        private void SetParticleOpen(bool _isOpen)
        {
            for (int i = 0; i < m_StartParticles.Length; i++)
            {
                m_StartParticles[i].transform.position = this.transform.position;
                m_StartParticles[i].enableEmission = _isOpen;
            }
            for (int i = 0; i < m_EndParticles.Length; i++)
            {
                m_EndParticles[i].transform.position = m_EndPoint.position;
                m_EndParticles[i].enableEmission = _isOpen;
            }
        }

        private void UpdateEndPos()
        {
            if (m_EndPoint == null)
                return;

            if (this.mLifeTimeNow <= 0f)
            {
                m_EndPoint.position = this.transform.position;
                m_EffectRenderer.enabled = false;
                this.SetParticleOpen(false);
                return;
            }

            Ray _ray = new Ray(this.transform.position, this.transform.forward);
            RaycastHit _rayHit;
            // Rays only test the laser-beam layer, up to 1000 units away.
            if (Physics.Raycast(_ray, out _rayHit, 1000f, this.mDetectLayer))
            {
                m_EndPoint.position = _rayHit.point;
                this.SetParticleOpen(true);
            }
            else
            {
                // On a miss, the beam is drawn out to 250 units and all particles stop emitting,
                // including the start ones.
                m_EndPoint.position = _ray.GetPoint(250f);
                this.SetParticleOpen(false);
            }
        }
    }
}
