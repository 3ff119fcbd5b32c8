/*
 * Extends Button so that its color-tint transitions also reach a list of extra graphics. It also
 * adds a showing flag that fades the target graphic and the extra graphics fully in or out through
 * their canvas renderers.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    //! Extended functionality for Button 
    [AddComponentMenu("UI/Extensions/ButtonEx")]
    public class ButtonEx : Button
    {
        /// <summary>
        /// A pressed tint of 128 is about half brightness, and a disabled tint of 96 is darker
        /// still; a zero fade makes color changes immediate.
        /// </summary>
        protected static readonly ColorBlock DefaultColorBlock = new ColorBlock()
        {
            normalColor = new Color32(255, 255, 255, 255),
            highlightedColor = new Color32(255, 255, 255, 255),
            pressedColor = new Color32(128, 128, 128, 255),
            disabledColor = new Color32(96, 96, 96, 255),
            colorMultiplier = 1.0f,
            fadeDuration = 0f,
        };

        /// <summary>
        /// Extra graphics that are tinted and faded along with targetGraphic; null entries are
        /// skipped.
        /// </summary>
        [SerializeField]
        protected Graphic[] m_Graphics;

        [SerializeField]
        protected bool m_Showing = true;
        public bool showing
        {
            get { return m_Showing; }
            set 
            {
                // Alpha is applied only when the value changes, so setting the same value twice
                // does no work.
                if (m_Showing == value)
                    return;

                m_Showing = value;

                // Only the canvas renderer alpha changes; the graphics' own colors are left as
                // they were.
                float alpha = m_Showing ? 1f : 0f;

                if (targetGraphic != null)
                {
                    targetGraphic.canvasRenderer.SetAlpha(alpha);
                }

                if (m_Graphics != null)
                {
                    for(int i=0;i<m_Graphics.Length;++i)
                    {
                        if (m_Graphics[i] != null)
                        {
                            m_Graphics[i].canvasRenderer.SetAlpha(alpha);
                        }
                    }
                }
            }
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // The base call tints targetGraphic. The code below gives the extra graphics the same
            // color, but only in ColorTint mode and only on an active object.
            base.DoStateTransition(state, instant);
            
            if (m_Graphics != null && m_Graphics.Length > 0 && gameObject.activeInHierarchy && transition == Transition.ColorTint)
            {
                Color tintColor = Color.black;
                switch (state)
                {
                    case SelectionState.Normal:
                        tintColor = colors.normalColor;
                        break;
                    case SelectionState.Highlighted:
                        tintColor = colors.highlightedColor;
                        break;
                    case SelectionState.Pressed:
                        tintColor = colors.pressedColor;
                        break;
                    case SelectionState.Disabled:
                        tintColor = colors.disabledColor;
                        break;
                }

                // States the switch doesn't match keep black. With a pressedColor of 128 grey and
                // a multiplier of 1, the extra graphics fade to about half-brightness grey.
                tintColor = tintColor * colors.colorMultiplier;
                for (int i = 0; i < m_Graphics.Length; ++i)
                {

                    if (m_Graphics[i] != null)
                    {
                        // An instant transition uses zero duration; otherwise the fade lasts
                        // fadeDuration, includes alpha and ignores time scale.
                        m_Graphics[i].CrossFadeColor(tintColor, instant ? 0f : colors.fadeDuration, true, true);
                    }
                }
            }
        }
    }
}
