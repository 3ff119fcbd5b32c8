/*
 * Lets the drag threshold be set in inches instead of pixels. On Awake, and again whenever
 * SystemSettings reports a resolution change, the inch value is turned into pixels using the
 * screen DPI. The handler is added in Awake and removed in OnDestroy, so a destroyed component is
 * no longer notified.
 */
using Ixvirex;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    [AddComponentMenu("Event/Extensions/EventSystemEx")]
    public class EventSystemEx : EventSystem 
    {
        [SerializeField]
        protected float m_DragThresholdInInch;

        [HideInInspector][SerializeField]
        protected float m_FallbackDpi = 96;

        protected override void Awake() {
            SystemSettings.Event_ResolutionChanged += Event_ResolutionChanged;
            RefreshPixelDragThreshold();
            base.Awake();
        }

        protected override void OnDestroy() {
            SystemSettings.Event_ResolutionChanged -= Event_ResolutionChanged;
            base.OnDestroy();
        }

        protected virtual void RefreshPixelDragThreshold() {
            // A zero or negative inch value leaves pixelDragThreshold at whatever the base
            // EventSystem or the inspector set.
            if (m_DragThresholdInInch > 0) {
                float dpi = Screen.dpi;
                // Screen.dpi is 0 when the platform cannot report it, so the hidden fallback of 96
                // is used instead.
                if (dpi == 0) {
                    dpi = m_FallbackDpi;
                }
                // Example: at the fallback 96 dpi with 0.25 inch, 96 * 0.25 = 24, so drags start
                // after 24 pixels.
                pixelDragThreshold = Mathf.FloorToInt(dpi * m_DragThresholdInInch);
            }
        }

        private void Event_ResolutionChanged(float _scaleFactor) {
            RefreshPixelDragThreshold();
        }
    }
}
