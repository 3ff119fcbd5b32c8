/*
 * Counts taps on a hidden button, fading a feedback graphic toward transparent with each tap, and
 * once the count passes a threshold, makes the debugger's switching button visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    internal class DebugActivator : MonoBehaviour
    {
        const int ACTIVE_THRESHOLD = 10;

        [SerializeField] Button  m_TapBtn;
        [SerializeField] Graphic m_FeedbackImg;

        int mCount;

        void Awake()
        {
            m_TapBtn.onClick.AddListener(OnTap);
        }
        void OnDestroy()
        {
            m_TapBtn.onClick.RemoveAllListeners();
        }

        void OnTap()
        {
            // Trace: taps one to eleven only count and fade, and the count reaches 11; the twelfth
            // tap is the first to find the count above 10 and reveal the button.
            if(mCount > ACTIVE_THRESHOLD)
            {
                DebuggerUI.Singleton.SwitchingBtnVisible = true;
                return;
            }

            mCount++;
            // Example: after 5 taps the alpha is 1 - 5/10 = 0.5; from the tenth tap on, the clamp
            // holds it at 0.
            var alpha = Mathf.Clamp01(1f - mCount / (float)ACTIVE_THRESHOLD);
            m_FeedbackImg.color = new Color(alpha, alpha, alpha, alpha);
        }
    }
}
