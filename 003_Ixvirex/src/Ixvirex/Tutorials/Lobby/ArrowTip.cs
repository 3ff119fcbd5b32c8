/*
 * Places a tutorial arrow for each step from parallel Inspector lists: the position of the step in
 * m_Keys picks the anchors, position, offsets and rotation to apply. A step with no entry hides
 * the arrow.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby
{
    public class ArrowTip : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_RectTrans = null;
        [SerializeField]
        private List<TutorialStep> m_Keys = new List<TutorialStep>();
        [SerializeField]
        private List<Vector2> m_AnchorPositions = new List<Vector2>();
        [SerializeField]
        private List<Vector2> m_AnchorMin = new List<Vector2>();
        [SerializeField]
        private List<Vector2> m_AnchorMax = new List<Vector2>();
        [SerializeField]
        private List<Vector2> m_OffsetMins = new List<Vector2>();
        [SerializeField]
        private List<Vector2> m_OffsetMaxs = new List<Vector2>();
        [SerializeField]
        private List<Vector3> m_EulerAngles = new List<Vector3>();

        #region Public Methods

        /// <summary>
        /// Every list must be at least as long as m_Keys and kept in the same order, and a repeated
        /// step uses its first entry. Offsets are set after the anchored position, so they decide
        /// the final rectangle.
        /// </summary>
        public void Load(TutorialStep _step)
        {
            if (!m_Keys.Contains(_step))
            {
                gameObject.SetActive(false);
                return;
            }

            var index = m_Keys.IndexOf(_step);
            m_RectTrans.anchorMin = m_AnchorMin[index];
            m_RectTrans.anchorMax = m_AnchorMax[index];
            m_RectTrans.anchoredPosition = m_AnchorPositions[index];
            m_RectTrans.offsetMin = m_OffsetMins[index];
            m_RectTrans.offsetMax = m_OffsetMaxs[index];
            m_RectTrans.localEulerAngles = m_EulerAngles[index];
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
