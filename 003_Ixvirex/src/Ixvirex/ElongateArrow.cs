/*
 * Spawned arrow effect that stretches its m_Arrow child along local z, and optionally x, and tints
 * its material.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ElongateArrow : SpawnUnit
    {
        [SerializeField] Transform m_Arrow;

        Material mMat;

        protected override void Awake()
        {
            base.Awake();

            // Reading materials gives this renderer its own material instances, so SetColor tints
            // only this arrow's first material through _TintColor.
            Renderer renderer = m_Arrow.GetComponent<Renderer>();

            if (renderer != null)
                // Dynamic load material
                mMat = renderer.materials[0];
        }

        public void SetLength(float _length, float _width)
        {
            if (m_Arrow != null)
            {
                // Width goes on x and length on z, while y stays at 1.
                m_Arrow.localScale = new Vector3(_width, 1f, _length);
            }
        }

        public void SetLength(float _length)
        {
            if (m_Arrow != null) 
            {
                m_Arrow.localScale = new Vector3(1f, 1f, _length);
            }
        }

        public void SetColor(Color _color)
        {
            if (mMat != null)
            {
                mMat.SetColor("_TintColor", _color);
            }
        }
    }
}
