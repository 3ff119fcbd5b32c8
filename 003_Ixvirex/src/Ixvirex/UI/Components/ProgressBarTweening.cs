/*
 * Animates a slider that wraps every 100 percent, with an optional second slider that previews the
 * target. ShowTween works out a step per tick from the duration and starts a coroutine that raises
 * a counter from zero to the target. The counter is shown modulo 100. An event is raised each time
 * the bar wraps below the given maximum, and another when the tween ends. ShowImmediately jumps
 * straight to a value, and Interrupt uses the stored start and increase to show where the tween
 * would end.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

namespace Ixvirex.UI.Components
{
    [AddComponentMenu("GunsRush/UI/Components/ProgressBarTweening")]
    public class ProgressBarTweening : MonoBehaviour
    {
        [SerializeField]
        private Slider m_Bar;
        [SerializeField]
        private Slider m_PreviewBar;
        [SerializeField]
        private float m_TweenUpdateRate;
        [SerializeField]
        private float m_TweenDuration;
        [SerializeField]
        private float m_BarIncreaseRate = 1f;

        /// <summary>
        /// Hold the start and increase of the last call. Both are cleared to zero when a tween
        /// finishes, so calling Interrupt after that shows 0.
        /// </summary>
        private float mStartPercent;
        private float mIncreasePercent;

        public event Action Event_BarReachedMaxValue;
        public event Action Event_TweenCompleted;

        public void ShowImmediately(float _startPercent, float _increasePercent)
        {
            mStartPercent = _startPercent;
            ShowImmediately(_startPercent + _increasePercent);
        }

        public void ShowImmediately(float _percent)
        {
            // Values wrap: 150 shows 50 and 100 shows 0. The preview bar is drawn only while it is
            // ahead of the main bar.
            _percent %= 100;
            m_Bar.value = _percent;
            if (m_PreviewBar != null)
            {
                m_PreviewBar.enabled = _percent < m_PreviewBar.value;
            }
        }

        public void Preview(float _startPercent, float _increasePercent)
        {
            Preview(_startPercent + _increasePercent);
        }

        public void Preview(float _percent)
        {
            // Needs m_PreviewBar to be assigned; unlike ShowImmediately, this does not check it
            // for null.
            m_PreviewBar.value = _percent;
            m_PreviewBar.enabled = _percent > 0;
        }

        public void Interrupt()
        {
            // Stops the running Tweening coroutine and shows its end value at once.
            StopAllCoroutines();
            ShowImmediately(mStartPercent, mIncreasePercent);
        }

        public void ShowTween(float _startPercent, float _increasePercent, float _maximizePercent)
        {
            mStartPercent = _startPercent;

            ShowTween(_startPercent + _increasePercent, _maximizePercent);
            // Set after the call, because the two-argument overload stores the full target in this
            // field. Keeping only the increase here means Interrupt shows start plus increase.
            mIncreasePercent = _increasePercent;
        }

        public void ShowTween(float _percent, float _maximizePercent)
        {
            mIncreasePercent = _percent;
            if (m_TweenDuration > 0)
            {
                float updateRate = m_TweenUpdateRate == 0 ? 1f / 60 : m_TweenUpdateRate;
                // The step per tick keeps the total near m_TweenDuration: 150 over 2 s at 60 ticks
                // gives 1.25. A zero update rate assumes 60 ticks per second here but ticks every frame.
                m_BarIncreaseRate = _percent * updateRate / m_TweenDuration;
            }
            StartCoroutine(Tweening(_percent, _maximizePercent));
        }

        IEnumerator Tweening(float _increasePercent, float _maximizePercent)
        {
            // For a target of 150, the floor is 100 and the limited preview is 50, so the preview
            // shows 150 until the counter reaches 100 and then 50 to match the wrapped bar.
            float previewFloor = Mathf.Floor(_increasePercent / 100) * 100;
            float LimitedPreview = _increasePercent % 100;
            // Counting starts at zero rather than at the start percent, so the bar fills from
            // empty up to the combined target.
            float current = 0;
            while (current < _increasePercent)
            {
                if (m_TweenUpdateRate > 0)
                {
                    yield return new WaitForSeconds(m_TweenUpdateRate);
                }
                else
                {
                    yield return null;
                }

                float clampPercent = current % 100 + m_BarIncreaseRate;
                // With a step of 1.25, the tick that takes the counter from 98.75 to 100 gives a
                // clamp of 100, so the event fires when the maximum is above that. The last step
                // can overshoot the target.
                bool isLevelUp = clampPercent >= 100 && clampPercent < _maximizePercent;

                current += m_BarIncreaseRate;
                ShowImmediately(current);
                if (m_PreviewBar != null)
                {
                    float tempPreview = current < previewFloor ? _increasePercent : LimitedPreview;
                    Preview(tempPreview);
                }
                
                if (isLevelUp && Event_BarReachedMaxValue != null)
                {
                    Event_BarReachedMaxValue();
                }
            }

            if (Event_TweenCompleted != null)
            {
                Event_TweenCompleted();
            }

            mStartPercent = 0;
            mIncreasePercent = 0;
        }
    }
}
