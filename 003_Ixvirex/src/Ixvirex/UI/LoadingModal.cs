/*
 * A loading overlay that blocks input as soon as Show is called but stays invisible for
 * MIN_WAITING_TIME seconds, so short loads never flash a spinner. Show cancels pending coroutines,
 * reads an optional text, timeout and timeout callback from its arguments, then starts
 * DelayingShowRoutine, which makes the overlay visible, plays the animation and, when a positive
 * timeout was given, chains TimeoutRoutine. Hide keeps an overlay that has already appeared on
 * screen until MAX_WAITING_TIME after Show. The three coroutine handles are shared fields, so
 * ClearCoroutines can cancel whichever one is pending. While shown, back key presses go to an
 * empty listener.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public sealed class LoadingModal : PanelEx
    {
        /// <summary>
        /// The overlay becomes visible this many seconds after Show; a Hide within MAX_WAITING_TIME
        /// of Show keeps it up until that point.
        /// </summary>
        private const float MIN_WAITING_TIME = 0.5F;
        private const float MAX_WAITING_TIME = 1.0F;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private UltraAnim m_LoadingAnim;
        [SerializeField]
        private Text m_LoadingText;

        /// <summary>
        /// Time.time at the last Show; Hide measures the elapsed time from here.
        /// </summary>
        private float mTriggerTime;
        private Coroutine mDelayingShowRoutine;
        private Coroutine mRoutine;
        private Coroutine mHideRoutine;
        /// <summary>
        /// Runs instead of Hide when the timeout expires; reset to null on every Show.
        /// </summary>
        private UnityAction mTimeoutCallback;

        #region Public methods
        public override void Show(params object[] args)
        {
            // Stopping old coroutines first matters: a HideRoutine left over from an earlier Hide
            // would otherwise hide this new showing.
            this.ClearCoroutines();
            this.HideImmediately();

            GlobalBack.AddListener(this.ConsumeBackKey);

            this.m_Canvas.enabled = true;
            // Alpha 0 with blocksRaycasts true blocks the screen at once while the overlay is
            // still invisible.
            this.m_CanvasGroup.alpha = 0;
            this.m_CanvasGroup.blocksRaycasts = true;
            this.mTriggerTime = Time.time;

            string _text = string.Empty;
            float _timeout = -1;
            this.mTimeoutCallback = null;
            // Arguments are optional and positional. A wrong type throws in a cast, and the catch
            // keeps the defaults from that point on: a boxed int in args[1] fails the float unbox,
            // so the timeout stays -1 and no callback is set. A non-string args[0] gives null text
            // through the as cast.
            try
            {
                if (args.Length > 0)
                    _text = args[0] as string;
                if (args.Length > 1)
                    _timeout = (float)args[1];
                if (args.Length > 2)
                    this.mTimeoutCallback = (UnityAction)args[2];
            }
            catch (System.Exception)
            {
            }

            this.m_LoadingText.text = _text;
            this.mDelayingShowRoutine = this.StartCoroutine(this.DelayingShowRoutine(MIN_WAITING_TIME, _timeout));
        }
        public override void Hide()
        {
            GlobalBack.RemoveListener(this.ConsumeBackKey);
            this.ClearCoroutines();
            var _useTime = Time.time - this.mTriggerTime;
            // Hide at 0.7 s after Show: the overlay has been visible since 0.5 s, so it waits 0.3
            // s more. Hide at 0.3 s finds it never shown and hides at once, and so does Hide at
            // 1.2 s.
            if (_useTime > MIN_WAITING_TIME && _useTime < MAX_WAITING_TIME)
            {
                //等待MAX_WAITING_TIME的時間後隱藏LoadingModal
                this.mHideRoutine = this.StartCoroutine(this.HideRoutine(MAX_WAITING_TIME - _useTime));
            }
            else
            {
                this.HideImmediately();
            }
        }
        #endregion

        private void HideImmediately()
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_CanvasGroup.alpha = 0;

            this.m_LoadingAnim.Stop();
        }

        private void ConsumeBackKey()
        {
            //吃掉所有按Back的事件，Back事件多重執行會有耍俘和閃退問題
        }

        private void ClearCoroutines()
        {
            if (this.mDelayingShowRoutine != null)
            {
                this.StopCoroutine(this.mDelayingShowRoutine);
                this.mDelayingShowRoutine = null;
            }
            if (this.mRoutine != null)
            {
                this.StopCoroutine(this.mRoutine);
                this.mRoutine = null;
            }
            if (this.mHideRoutine != null)
            {
                this.StopCoroutine(this.mHideRoutine);
                this.mHideRoutine = null;
            }
        }
        /// <summary>
        /// This delay is MIN_WAITING_TIME. ClearCoroutines stops this routine when Hide comes
        /// first, so the overlay never becomes visible.
        /// </summary>
        private IEnumerator DelayingShowRoutine(float delay, float timeout)
        {
            yield return new WaitForSeconds(delay);

            this.m_CanvasGroup.alpha = 1;
            this.m_LoadingAnim.PlaySection("play", -1);

            // The timeout counts from the moment the overlay becomes visible. A timeout of 10
            // fires 10.5 s after Show.
            if (timeout > 0)
                this.mRoutine = this.StartCoroutine(this.TimeoutRoutine(timeout));
        }
        private IEnumerator TimeoutRoutine(float time)
        {
            yield return new WaitForSeconds(time);
            // When a callback is set, this routine does not hide the overlay itself.
            if (this.mTimeoutCallback != null)
                this.mTimeoutCallback();
            else
                this.Hide();
        }
        private IEnumerator HideRoutine(float time)
        {
            yield return new WaitForSeconds(time);
            this.HideImmediately();
        }
    }
}
