/*
 * Each frame, sets the target's local scale by linear interpolation with distance from the main
 * camera. It uses m_MinScale at m_MinDistance or closer and m_MaxScale at m_MaxDistance or
 * farther. When none is assigned, the target falls back to this object's transform in Awake. A
 * frame does nothing when no main camera exists or the two distances are equal.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ScaledByDistance : MonoBehaviour
    {
        [SerializeField] Transform m_ScaleTarget;

        [SerializeField] Vector3 m_MaxScale = new Vector3( 5f, 5f, 5f );

        [SerializeField] float m_MaxDistance = 5f;

        [SerializeField] Vector3 m_MinScale = new Vector3( 1f, 1f, 1f );

        [SerializeField] float m_MinDistance = 1f;

        private void Awake ()
        {
            if (m_ScaleTarget == null)
                m_ScaleTarget = transform;
        }

        private void Update ()
        {
            if (Camera.main == null)
                return;

            // 計算與主攝影機的距離
            float _actDistance = Vector3.Distance( m_ScaleTarget.position, Camera.main.transform.position );

            // 將可能輸入的負值轉換為正值 (因後續計算基於正值)
            m_MaxDistance = Mathf.Abs( m_MaxDistance );
            // The absolute values are written back into the serialized fields, so negative
            // inspector values stay positive for all later frames.
            m_MinDistance = Mathf.Abs( m_MinDistance );

            // 算出目標在位移範圍中的位置
            _actDistance = Mathf.Clamp( _actDistance, m_MinDistance, m_MaxDistance );

            // 計算出最大位移距離與最小位移距離的落差 (分母基準)
            float _diffDistance = Mathf.Abs( m_MaxDistance - m_MinDistance );

            // Guards the division below against a zero range.
            if (_diffDistance == 0)
                return;

            // 算出每單位位移的比例
            float _scaleX = Mathf.Abs( m_MaxScale.x - m_MinScale.x ) / _diffDistance;
            float _scaleY = Mathf.Abs( m_MaxScale.y - m_MinScale.y ) / _diffDistance;
            float _scaleZ = Mathf.Abs( m_MaxScale.z - m_MinScale.z ) / _diffDistance;

            // 算出目標與最小位移距離的落差 (被除項)
            float _diffDistanceTemp = Mathf.Abs( _actDistance - m_MinDistance );

            // 縮放 = 最小縮放值 + (每單位位移的縮放比例 * 目標與最小位移距離的落差)
            m_ScaleTarget.localScale = new Vector3( _scaleX, _scaleY, _scaleZ ) * _diffDistanceTemp + m_MinScale;
        }
    }
}
