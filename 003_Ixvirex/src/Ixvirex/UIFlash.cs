/*
 * Flashes a set of Graphics and fades them out. Show raises every alpha to 1 and computes a fixed
 * per-frame fade step. Update then subtracts that step until all alphas reach 0, at which point it
 * clears the showing flag. The optional LayoutElement takes part in layout only while a flash is
 * showing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class UIFlash : MonoBehaviour
    {
        [SerializeField]
        private Graphic[] m_UiGraphicArray;
        [SerializeField]
        private LayoutElement layOutElement;
        private bool mIsShowing;

        private float mOutSpeed;

        public bool GetIsShowing()
        {
            return mIsShowing;
        }

        protected virtual void Update()
        {
            if (!mIsShowing)
            {
                if (layOutElement == null)
                    return;
                else
                    layOutElement.ignoreLayout = true;
            }
            // Graphics are also stepped while not showing; their alphas are already 0, so this
            // only recounts them.
            int runOutCount = 0;
            if (m_UiGraphicArray != null)
            {
                for (int i = 0; i < m_UiGraphicArray.Length; i++)
                {
                    Color color = m_UiGraphicArray[i].color;
                    float alpha = Mathf.Max(0, color.a - mOutSpeed);
                    m_UiGraphicArray[i].color = new Color(color.r, color.g, color.b, alpha);

                    if (alpha == 0)
                    {
                        runOutCount++;
                    }
                }

                // An empty array counts as finished on the first frame.
                if (runOutCount == m_UiGraphicArray.Length)
                {
                    mIsShowing = false;
                }
            }
        }

        /// <summary>
        /// Hides all graphics at once; ignoreLayout is only updated by the next Update.
        /// </summary>
        public void Reset()
        {
            mIsShowing = false;
            for (int i = 0; i < m_UiGraphicArray.Length; i++)
            {
                Color color = m_UiGraphicArray[i].color;
                m_UiGraphicArray[i].color = new Color(color.r, color.g, color.b, 0f);
            }
        }

        public void Show(float _time, bool _forceShow = false)
        {
            // A flash that is already running ignores further calls unless it is forced, which
            // restarts it at full alpha.
            if (!_forceShow && mIsShowing)
            {
                return;
            }

            if (layOutElement != null)
                layOutElement.ignoreLayout = false;

            if (m_UiGraphicArray != null)
            {
                for (int i = 0; i < m_UiGraphicArray.Length; i++)
                {
                    Color color = m_UiGraphicArray[i].color;
                    m_UiGraphicArray[i].color = new Color(color.r, color.g, color.b, 1);
                }
            }

            mIsShowing = true;
            // The step is based on the current frame's deltaTime. For _time 0.5 at 60 fps, 2 *
            // 0.0167 ≈ 0.033 per frame, or about 30 frames. A _time of 0 gives an infinite step,
            // which clears every alpha in one frame.
            mOutSpeed = (1 / _time) * Time.deltaTime;
        }
    }
}
