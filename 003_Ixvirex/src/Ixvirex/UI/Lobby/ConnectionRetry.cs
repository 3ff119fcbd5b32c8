/*
 * Full-screen retry dialog with fixed localized title, message and cancel text. Show takes an
 * optional EventHandler whose ConfirmHandler becomes the confirm callback. The ignore button fires
 * Event_Cancel, while the close button or global back sends the app to the Launcher scene. Hide
 * clears both callbacks, so each Show must supply them again.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class ConnectionRetry : FullScreenDialog
    {
        public interface EventHandler
        {
            void TimeoutHandler();
            void ConfirmHandler();
        }

        [SerializeField] Text m_TitleText;
        [SerializeField] Text m_MessageText;
        [FormerlySerializedAs("m_CancelButton")]
        [SerializeField] Button m_IgnoreButton;
        [SerializeField] Text m_IgnoreButtonTitle;

        EventHandler mCurrentHandler;

        bool mInited;

        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();
            // Locks the background click-to-close button, so tapping outside the window does
            // nothing while this dialog is up.
            mIsBgButtonLocked = true;
            m_IgnoreButton.onClick.AddListener(CancelButton_OnClick);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_IgnoreButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Invokes Event_Confirm before Hide, unlike the base class, because this Hide clears
        /// Event_Confirm and the callback would otherwise be lost.
        /// </summary>
        protected override void ConfirmButton_OnClick()
        {
            if (Event_Confirm != null)
            {
                Event_Confirm();
            }
            Hide();
        }

        protected override void CloseButton_OnClick()
        {
            Hide();
            SceneSwitch.SwitchTo("Launcher", "ConnectionRetry, CloseButton_OnClick");
        }

        protected virtual void CancelButton_OnClick()
        {
            if (Event_Cancel != null)
            {
                Event_Cancel();
            }
            Hide();
        }

        public override void Show(params object[] args)
        {
            try
            {
                Init();
                if (args.Length > 0)
                {
                    // A handler from an earlier Show is kept when args is empty, so its
                    // ConfirmHandler is wired again.
                    mCurrentHandler = args[0] as EventHandler;
                }

                if (mCurrentHandler != null)
                {
                    Event_Confirm = mCurrentHandler.ConfirmHandler;
                }
                base.Show();
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        public override void Hide()
        {
            base.Hide();
            Event_Confirm = null;
            Event_Cancel = null;
        }

        void Init()
        {
            // Texts are localized once, on the first Show; later Shows return here at once.
            if (mInited)
                return;

            m_TitleText.text = Localization.Get("錯誤代碼/標題/C1235");
            m_MessageText.text = Localization.Get("錯誤代碼/C1235");
            m_IgnoreButtonTitle.text = Localization.Get("介面文字/取消");

            mInited = true;
        }

    }
}
