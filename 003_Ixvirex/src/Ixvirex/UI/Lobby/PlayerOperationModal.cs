/*
 * Full-screen dialog that shows a player's title and icon and can offer a kick button. Show reads
 * up to three positional arguments (title, icon path, and whether to show kick), treating missing
 * or null entries as empty or false, loads the icon, then passes control to the base dialog.
 * Clicking kick hides the dialog and then raises Event_Kick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class PlayerOperationModal : FullScreenDialog
    {
        [SerializeField]
        protected Text m_TitleText;

        [SerializeField]
        protected RawImageEx m_Icon;

        [SerializeField]
        private Button m_KickButton;
        [SerializeField]
        private Text m_KickButtonTitle;

        public Action Event_Kick;

        private Coroutine mCoroutine;
        private IconLoader mIconLoader;

        protected override void Awake()
        {
            base.Awake();

            m_KickButton.onClick.AddListener(KickButton_OnClick);
            m_KickButtonTitle.text = Localization.Get("介面文字/踢除");
            m_ConfirmTitle.text = Localization.Get("介面文字/確認");
            // The kick button starts hidden. Only a Show call with true as its third argument
            // reveals it.
            m_KickButton.gameObject.SetActive(false);

            mIconLoader = new IconLoader(m_Icon, this, IconLoadPreAction.Default);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_KickButton.onClick.RemoveAllListeners();

            // Drops subscribers so handlers are not kept alive past this object.
            Event_Kick = null;
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_TitleText.text = (args.Length > 0 && args[0] != null) ? args[0].ToString() : string.Empty; // 標題
                string icon = (args.Length > 1 && args[1] != null) ? args[1].ToString() : string.Empty; // 頭像
                // Example: Show(title, iconPath) has two arguments, so showKick is false. A
                // non-bool third argument throws InvalidCastException, which the catch logs, and
                // base.Show is then skipped, so the dialog does not open.
                bool showKick = (args.Length > 2 && args[2] != null) ? (bool)args[2] : false; // 是否顯示踢人按鈕                

                m_KickButton.gameObject.SetActive(showKick);

                mIconLoader.Load(icon, string.Empty);

                // 依照事件註冊決定
                if (m_CloseButton != null)
                {
                    // Event_Cancel is read at the time of Show, so a cancel handler must be
                    // registered before calling Show for the close button to appear.
                    bool showCloseButton = Event_Cancel != null;
                    m_CloseButton.gameObject.SetActive(showCloseButton);
                }

                base.Show(args);
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        private void KickButton_OnClick()
        {
            // Hides first, so a handler that reopens this dialog with Show is not undone by the
            // hide.
            Hide();
            if (Event_Kick != null) Event_Kick();
        }

    }
}
