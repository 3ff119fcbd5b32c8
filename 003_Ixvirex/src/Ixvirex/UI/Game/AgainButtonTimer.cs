/*
 * A retry button with an optional countdown label. Its click is passed on through Event_OnClick.
 * The parent calls Show or Hide, then StartCountDown with seconds left. A positive value starts a
 * coroutine through Undead that rewrites the label once per second until an absolute UTC end time,
 * then hides it. Starting a new countdown, clicking, disabling or destroying the object stops a
 * running countdown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Game
{
    public class AgainButtonTimer : MonoBehaviour
    {
        [SerializeField]
        private Button m_Button;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_RemainTime;

        public event System.Action Event_OnClick;
        private Coroutine mTimer;

        private void Awake()
        { 
            m_Button.onClick.AddListener(OnButton_Click);
            m_Title.text = Localization.Get("介面文字/再來一局", "try again");
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButton_Click);
            if (mTimer != null) {
                Undead.StopCo(mTimer);
            }
        }

        private void OnDisable()
        {
            if (mTimer != null) {
                Undead.StopCo(mTimer);
            }
        }

        public void Show()
        {
            m_Button.gameObject.SetActive(true);
        }

        public void Hide()
        {
            m_Button.gameObject.SetActive(false);
        }

        public void HideTimer()
        {
            m_RemainTime.enabled = false;
        }

        /// <summary>
        /// A running countdown is stopped first, so only one timer writes the label. A duration of
        /// zero or less just hides the label.
        /// </summary>
        public void StartCountDown(double _duration)
        {
            if (mTimer != null) {
                Undead.StopCo(mTimer);
            }

            if (_duration > 0) {
                System.DateTime endTime = System.DateTime.UtcNow.AddSeconds(_duration);
                mTimer = Undead.StartCo(Timer(endTime));
            }
            else {
                HideTimer();
            }
        }

        /// <summary>
        /// Whole seconds are truncated, so 2.7 seconds left shows "2". Measuring against a fixed
        /// end time keeps the display correct even if the one-second waits drift. If the localized
        /// format is missing, "{0}" is used.
        /// </summary>
        private System.Collections.IEnumerator Timer(System.DateTime _endTime)
        {
            string i18nFormat = Localization.Get("介面文字/再來一局_倒數", "{0}");
            m_RemainTime.enabled = true;
            while (true) {
                System.TimeSpan timeSpan = _endTime - System.DateTime.UtcNow;
                if (timeSpan.TotalMilliseconds > 0) {
                    m_RemainTime.text = string.Format(i18nFormat, (int)timeSpan.TotalSeconds);
                }
                else {
                    m_RemainTime.enabled = false;
                    yield break;
                }
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// The countdown stops before listeners run, so the label no longer changes after the
        /// player chooses to retry.
        /// </summary>
        private void OnButton_Click()
        {
            if (mTimer != null) {
                Undead.StopCo(mTimer);
            }
            if (Event_OnClick != null) {
                Event_OnClick();
            }
        }
    }
}
