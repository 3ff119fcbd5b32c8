/*
 * A pooled particle effect sized through an Animator float and kept for a set duration. Emission
 * stops for the final 0.5 s before Despawn.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ParticleScalerUnit : SpawnUnit
    {

        [SerializeField]
        ParticleSystem m_Particle;

        private float mDespawnTime;
        private float mFadeOutTime = 0.5f;
        private Animator mRangeAniControl;

        public void SetParam(float _scale, float _time)
        {
            if (m_Particle == null)
            {
                return;
            }
            m_Particle.enableEmission = true;
            mRangeAniControl = gameObject.GetComponent<Animator>();
            if (mRangeAniControl != null)
            {
                // Size receives one hundredth of the scale; e.g. 200 becomes 2.
                mRangeAniControl.SetFloat("Size", _scale * 0.01f);
            }
            // E.g. Time.time 10 and _time 2 stop emission after 12 and despawn after 12.5.
            mDespawnTime = Time.time + mFadeOutTime + _time;
        }

        protected override void Update()
        {
            if (m_Particle != null && Time.time > mDespawnTime - mFadeOutTime)
            {
                m_Particle.enableEmission = false;
            }

            if (Time.time > mDespawnTime)
            {
                Despawn();
            }
        }

    }
}
