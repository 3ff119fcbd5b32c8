/*
 * Holds inspector data for one weapon model: local pose overrides for child transforms, attach
 * offsets and objects to hide. Init first applies the poses and then deactivates the ignore
 * objects. Any exception is caught and logged, so it never leaves Init.
 */
using UnityEngine;
using System;

namespace Ixvirex.UI.Lobby
{
    // 武器拿著的姿勢
    public class WeaponPose : MonoBehaviour
    {
        [Serializable]
        class WeaponPoseData
        {
            /// <summary>
            /// The child whose local position and rotation are overwritten by the two fields below.
            /// </summary>
            public Transform transform;
            public Vector3 position = Vector3.zero;
            public Quaternion rotation = Quaternion.identity;
        }

        [SerializeField]
        WeaponPoseData[] m_Data = null;
        [SerializeField]
        Vector3 m_AttachOffset = Vector3.zero;
        /// <summary>
        /// WeaponStudio indexes this by WeaponDemoPos and uses entry 0 as the reference for its
        /// detect point offset.
        /// </summary>
        [SerializeField]
        Vector3[] m_AttachOffsets = null;
        [SerializeField]
        GameObject[] m_IgnoreObjects = null;

        public Vector3 AttachOffset { get { return m_AttachOffset; } }
        public Vector3[] AttachOffsets { get { return m_AttachOffsets; } }

        public void Init()
        {
            // An exception thrown partway, for example by a null entry, skips the remaining
            // entries and the hiding step.
            try
            {
                // 設置武器位置.
                SetWeaponPosition();

                // 隱藏不需要的物件
                HideIgnoreObjects();
            }
            catch (Exception e)
            {
                DebugHelper.LogErrorFormat("設定武器位置有問題 error: {0} {1}", e.Message, e.StackTrace);
            }
        }

        void SetWeaponPosition()
        {
            if (m_Data == null)
            {
                return;
            }

            for (int i = 0; i < m_Data.Length; ++i)
            {
                // The values are local, so they are relative to each transform's parent.
                m_Data[i].transform.gameObject.transform.localPosition = m_Data[i].position;
                m_Data[i].transform.gameObject.transform.localRotation = m_Data[i].rotation;
            }
        }

        void HideIgnoreObjects()
        {
            if (m_IgnoreObjects == null)
            {
                return;
            }

            for (int i = 0; i < m_IgnoreObjects.Length; ++i)
            {
                m_IgnoreObjects[i].SetActive(false);
            }
        }
    }
}
