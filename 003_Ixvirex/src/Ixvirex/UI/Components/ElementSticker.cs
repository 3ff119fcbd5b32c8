/*
 * Lays out RectTransforms one after another along one axis, starting at a fixed position and
 * adding each element's width or height plus a gap. Sort waits one frame before laying out when
 * the object is active, and lays out at once otherwise, because a coroutine cannot start on an
 * inactive object.
 */
using UnityEngine;
using System.Collections;

namespace Ixvirex.UI.Components
{
    [AddComponentMenu("GunsRush/UI/Components/ElementSticker")]
    public class ElementSticker : MonoBehaviour
    {
        private enum SortType { Horizontal, Vertical }
        [SerializeField]
        private float m_StartPos;
        [SerializeField]
        private SortType m_Direction;
        [SerializeField]
        private RectTransform[] m_Elements = new RectTransform[0];
        [SerializeField]
        private float m_Spacing = 1.0f;
        [SerializeField]
        private float[] m_CustomSpacings = new float[0];

        public RectTransform[] Elements { get { return m_Elements; } }

        public void Sort()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DelayToSort());
            }
            else
            {
                SortImmediate();
            }
        }

        private IEnumerator DelayToSort()
        {
            yield return null;

            SortImmediate();
        }

        private void SortImmediate()
        {
            // Only the chosen axis is rewritten; the other coordinate of each element keeps its
            // value.
            float currentPos = m_StartPos;
            for (int i = 0; i < m_Elements.Length; i++)
            {
                RectTransform trans = m_Elements[i];
                Vector2 pos = GetAnchordPosition(trans.anchoredPosition, currentPos);
                trans.anchoredPosition = pos;

                // A per-index spacing is used where one is given. With custom spacings {5},
                // spacing 1, start 0, horizontal, and widths 100 and 50, element 0 sits at 0 and
                // element 1 at 0 + 100 + 5 = 105.
                float spacing = m_CustomSpacings.Length > i ? m_CustomSpacings[i] : m_Spacing;
                currentPos = GetNextPosition(trans, currentPos, spacing);
            }
        }

        private Vector2 GetAnchordPosition(Vector2 _anchoredPos, float _currentPos)
        {
            if (m_Direction == SortType.Horizontal)
            {
                _anchoredPos.x = _currentPos;
            }
            else
            {
                _anchoredPos.y = _currentPos;
            }

            return _anchoredPos;
        }

        private float GetNextPosition(RectTransform _trans, float _currentPos, float _spacing)
        {
            if (m_Direction == SortType.Horizontal)
            {
                _currentPos += _trans.GetWidth();
            }
            else
            {
                _currentPos += _trans.GetHeight();
            }

            // Returns the position after this element and its gap, which is where the next element
            // starts.
            return _currentPos += _spacing;
        }
    }

}
