/*
 * A pooled alarm marker. SetParam scales the marker, tints its renderers by side, enables the
 * animator and fixes a despawn time. Update then slows or speeds only the Idle animation state so
 * it spans the requested duration, and despawns the unit once that time passes.
 */
using UnityEngine;

namespace Ixvirex
{
    public class AreaAlarmUnit : SpawnUnit
    {
        public enum emColorType
        {
            Neutral,
            Allay,
            Enemy,
        }
        public static Color COLOR_ALLAY = new Color(0.0f, 0.254f, 1.0f);
        public static Color COLOR_ENEMY = new Color(1.0f, 0.0f, 0.0f);
        public static Color COLOR_NEUTRAL = Color.white;
        [SerializeField]
        Transform m_AlarmScaler;
        [SerializeField]
        Animator m_AlarmAnimator;
        [SerializeField]
        Renderer[] m_AlarmRenderers;

        float mDespawnTime;
        float mAniSpeed = 1.0f;

        public void SetParam(float _scale, float _time, emColorType _type)
        {
            // A NaN scale falls back to 1, so the scaler never receives a NaN localScale.
            if (float.IsNaN(_scale))
            {
                _scale = 1.0f;
            }

            // Despawn comes 0.5 s after the requested duration; e.g. Time.time 10 and _time 2.5
            // despawn after 13.
            mDespawnTime = Time.time + _time + 0.5f;
            m_AlarmAnimator.enabled = true;

            // Idle plays at the inverse of the duration minus 0.5 s; e.g. _time 2.5 gives speed
            // 0.5, so a one-second Idle clip lasts two seconds.
            mAniSpeed = 1.0f / (_time - 0.5f);
            if (m_AlarmScaler != null)
                m_AlarmScaler.localScale = new Vector3(_scale, _scale, _scale);

            if (m_AlarmRenderers != null)
            {
                Color col = COLOR_NEUTRAL;
                switch (_type)
                {
                    case emColorType.Allay:
                        col = COLOR_ALLAY;
                        break;
                    case emColorType.Enemy:
                        col = COLOR_ENEMY;
                        break;
                }

                for (int i = 0; i < m_AlarmRenderers.Length; i++)
                {
                    // Reading materials gives each renderer its own material instance, so the tint
                    // does not change the shared material asset.
                    m_AlarmRenderers[i].materials[0].SetColor("_TintColor", col);
                }
            }
        }

        protected override void Update()
        {
            if (m_AlarmAnimator != null && m_AlarmAnimator.enabled)
            {
                // Only the Idle state on layer 0 uses the computed speed; every other state plays
                // at normal speed.
                if (m_AlarmAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    m_AlarmAnimator.speed = mAniSpeed;
                }
                else
                {
                    m_AlarmAnimator.speed = 1.0f;
                }
            }

            if (Time.time > mDespawnTime)
            {
                Despawn();
            }
        }

    }
}
