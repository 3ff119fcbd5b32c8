/*
 * Crops a RawImage's texture vertically through its uvRect so the source aspect ratio is kept
 * inside a rect of a different shape. Start applies the fix once, and Fix can be called again
 * after a resize. All three alignments compute the same height fraction and differ only in which
 * band of the texture they keep: the middle, the top or the bottom.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Components
{
    [AddComponentMenu("GunsRush/UI/Components/RawImageAutoSize")]
    public class RawImageAutoSize : MonoBehaviour
    {
        private enum AlignType { Center, Top, Bottom }
        [SerializeField]
        private RawImage m_Target;
        [SerializeField]
        private AlignType m_Align;
        /// <summary>
        /// Source width and height. A zero height makes the source ratio 1, that is, square.
        /// </summary>
        [SerializeField]
        private Vector2 m_OriginalSize = Vector2.zero;

        void Start()
        {
            Fix();
        }

        public void Fix()
        {
            switch (m_Align)
            {
                case AlignType.Center:
                    FixByCenter();
                    break;
                case AlignType.Top:
                    FixByTop();
                    break;
                case AlignType.Bottom:
                    FixByBottom();
                    break;
            }
        }

        private void FixByCenter()
        {
            RectTransform trans = m_Target.GetComponent<RectTransform>();
            // Both ratios are width over height. A 200x100 source (ratio 2) in a 400x100 rect
            // (ratio 4) gives a uv height of 0.5, so half the texture's height fills the rect.
            float originalHeightPercent = m_OriginalSize.y != 0 ? m_OriginalSize.x / m_OriginalSize.y : 1;
            float targetHeightPercent = trans.GetWidth() / trans.GetHeight();
            float autoAdjustedHeightPercent = originalHeightPercent / targetHeightPercent;

            // Only the uv height and y change; x and width keep their current values. A rect
            // taller than the source gives a fraction above 1: for example, a ratio of 2 in a rect
            // of ratio 1 gives 2, with y at -0.5 in the centered case.
            if (targetHeightPercent != originalHeightPercent)
            {
                Rect targetUvRect = m_Target.uvRect;
                targetUvRect.height = autoAdjustedHeightPercent;
                // Centres the kept band, so a height of 0.5 starts at y 0.25.
                targetUvRect.y = (1 - autoAdjustedHeightPercent) * 0.5f;
                m_Target.uvRect = targetUvRect;
            }
        }

        private void FixByTop()
        {
            RectTransform trans = m_Target.GetComponent<RectTransform>();
            float originalHeightPercent = m_OriginalSize.y != 0 ? m_OriginalSize.x / m_OriginalSize.y : 1;
            float targetHeightPercent = trans.GetWidth() / trans.GetHeight();
            float autoAdjustedHeightPercent = originalHeightPercent / targetHeightPercent;

            if (targetHeightPercent != originalHeightPercent)
            {
                Rect targetUvRect = m_Target.uvRect;
                targetUvRect.height = autoAdjustedHeightPercent;
                // Uv y grows upward, so starting at 1 minus the height keeps the top band: a
                // height of 0.5 starts at 0.5.
                targetUvRect.y = 1 - autoAdjustedHeightPercent;
                m_Target.uvRect = targetUvRect;
            }
        }

        private void FixByBottom()
        {
            RectTransform trans = m_Target.GetComponent<RectTransform>();
            float originalHeightPercent = m_OriginalSize.y != 0 ? m_OriginalSize.x / m_OriginalSize.y : 1;
            float targetHeightPercent = trans.GetWidth() / trans.GetHeight();
            float autoAdjustedHeightPercent = originalHeightPercent / targetHeightPercent;

            if (targetHeightPercent != originalHeightPercent)
            {
                Rect targetUvRect = m_Target.uvRect;
                targetUvRect.height = autoAdjustedHeightPercent;
                // The y of the current uvRect is kept, which is 0 for an untouched rect, so the
                // bottom band is shown.
                m_Target.uvRect = targetUvRect;
            }
        }
    }

}
