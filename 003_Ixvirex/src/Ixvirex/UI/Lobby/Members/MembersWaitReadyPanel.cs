/*
 * Shows a waiting message with an optional countdown in seconds and a cancel button. Show reads
 * the wait time and an optional cancel callback, starts or disables the timer, and makes the panel
 * visible. FixedUpdate then counts down while the canvas is enabled and the timer is active.
 * Cancelling, by button or by the global back action, runs the callback at most once and hides the
 * panel.
 */
namespace Ixvirex.UI.Lobby.Members
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class MembersWaitReadyPanel : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Button m_CancelButton;
        [SerializeField]
        private Text m_ContentText;
        [SerializeField]
        private Text m_CancelText;
        private string mContent = string.Empty;
        private string mTimeText = string.Empty;
        private SimpleTimer mCancelTimer = new SimpleTimer();
        /// <summary>
        /// Remaining seconds shown in the text; each Show overwrites it.
        /// </summary>
        private float mWaitTime = 30f;
        private Action cancelCallback;

        protected override void Awake()
        {
            this.m_CancelButton.onClick.AddListener(new UnityAction(this.OnClick_Cancel));
            this.cancelCallback = null;
            this.m_CancelText.text = Localization.Get("介面文字/取消");
            this.mContent = Localization.Get("介面文字/等待隊友", "等待隊友中...");
            this.mTimeText = Localization.Get("介面文字/秒數", "{0}秒");
        }

        private void FixedUpdate()
        {
            // Counts down in fixed steps and clamps at zero. The text shows the rounded value; for
            // example, 12.3 seconds left shows 12.
            if (this.m_Canvas.enabled && this.mCancelTimer.IsActive)
            {
                this.mCancelTimer.AddTime(Time.fixedDeltaTime);
                this.mWaitTime -= Time.fixedDeltaTime;
                if (this.mWaitTime < 0f)
                {
                    this.mWaitTime = 0f;
                }
                this.m_ContentText.text = this.mContent + string.Format(this.mTimeText, Mathf.RoundToInt(this.mWaitTime).ToString());
            }
        }

        public override void Hide()
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.alpha = 0f;
            this.m_CanvasGroup.blocksRaycasts = false;
            GlobalBack.RemoveListener(new Action(this.OnClick_Cancel));
        }

        private void OnClick_Cancel()
        {
            if (this.cancelCallback != null)
            {
                this.cancelCallback();
                // Cleared after use, so a second cancel only hides the panel.
                this.cancelCallback = null;
            }
            this.Hide();
        }

        protected override void OnDestroy()
        {
            this.m_CancelButton.onClick.RemoveListener(new UnityAction(this.OnClick_Cancel));
            GlobalBack.RemoveListener(new Action(this.OnClick_Cancel));
        }

        public override void Show(params object[] args)
        {
            try
            {
                // args[0] must be a boxed float. A boxed int fails the unboxing cast, which is
                // logged and leaves the panel unchanged.
                this.mWaitTime = (float) args[0];
                this.cancelCallback = args[1] as Action;
                // A zero or negative time shows the plain message with no countdown.
                if (this.mWaitTime > 0f)
                {
                    this.m_ContentText.text = this.mContent + string.Format(this.mTimeText, Mathf.RoundToInt(this.mWaitTime).ToString());
                    this.mCancelTimer.SetIntervalTime(this.mWaitTime);
                    this.mCancelTimer.Initial();
                }
                else
                {
                    this.m_ContentText.text = this.mContent;
                    this.mCancelTimer.Disable();
                }
                this.m_Canvas.enabled = true;
                this.m_CanvasGroup.alpha = 1f;
                this.m_CanvasGroup.blocksRaycasts = true;
                // Back acts as cancel while the panel is shown; Hide removes this listener.
                GlobalBack.AddListener(new Action(this.OnClick_Cancel));
            }
            catch (Exception exception)
            {
                DebugHelper.LogException(exception);
            }
        }
    }
}
