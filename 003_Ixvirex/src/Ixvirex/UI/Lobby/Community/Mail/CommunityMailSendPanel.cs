/*
 * Writes and sends one mail. The receiver comes from the friend chooser and the title and body
 * from input fields. The send button is enabled only when a receiver is set and the body has a
 * character other than a space. Show resets the receiver and subscribes to send replies, delete
 * replies and the global back action; Hide clears every field, closes the chooser, unsubscribes
 * and raises OnHide. Sending serializes subject, content and receiver id to JSON with JsonUtility
 * and sends them as a send_mail command; the send reply dismisses the loading UI and shows a
 * confirmation dialog.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Mail {
    public sealed class CommunityMailSendPanel : PanelEx {
        /// <summary>
        /// Applied as the receiver field's characterLimit in Awake.
        /// </summary>
        private const int RECEIVER_MAX_CHARS = 16;
        /// <summary>
        /// Used both as the title's characterLimit and as the cap in OnEndTitleInput.
        /// </summary>
        private const int TITLE_MAX_CHARS = 20;

        [SerializeField]
        private CommunityMailChooseFriendPanel m_ChooseFriendPanel = null;
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private Button m_ChooseFriendButton = null;
        [SerializeField]
        private Text m_ChooseFriendText = null;
        [SerializeField]
        private Text m_ReceiverHeaderText = null;
        [SerializeField]
        private InputField m_ReceiverInput = null;
        [SerializeField]
        private Text m_ReceiverPlaceholder = null;
        [SerializeField]
        private Text m_TitleHeaderText = null;
        [SerializeField]
        private InputField m_TitleInput = null;
        [SerializeField]
        private Text m_ContentHeaderText = null;
        [SerializeField]
        private InputField m_ContentInput = null;
        [SerializeField]
        private Button m_SendMailButton = null;
        [SerializeField]
        private Text m_SendMailButtonText = null;

        /// <summary>
        /// Raised at the end of every Hide; it starts with an empty handler, so it is never null.
        /// </summary>
        public event UnityAction OnHide = () => { };
        /// <summary>
        /// Public field that only OnCloseClick calls, after Hide; CommunityMailPanel uses it to
        /// return to the Receive tab.
        /// </summary>
        public Action HideCallback = () => { };

        /// <summary>
        /// Cached, so every Show of the chooser gets the same delegate to OnChooseFriend.
        /// </summary>
        private Action<FriendData> mChooseFriendCallback;
        /// <summary>
        /// Null until a friend is chosen; both Show and Hide reset it.
        /// </summary>
        private FriendData mReceiver;

        protected override void Awake() {
            base.Awake();

            mChooseFriendCallback = OnChooseFriend;
            m_TitleInput.onEndEdit.AddListener(OnEndTitleInput);
            m_ContentInput.onEndEdit.AddListener(OnEndInputContent);
            m_ChooseFriendButton.onClick.AddListener(OnClickChooseFriend);
            m_SendMailButton.onClick.AddListener(OnClickSendMail);

            m_ReceiverInput.characterLimit = RECEIVER_MAX_CHARS;
            m_TitleInput.characterLimit = TITLE_MAX_CHARS;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            m_TitleInput.onEndEdit.RemoveListener(OnEndTitleInput);
            m_ContentInput.onEndEdit.RemoveListener(OnEndInputContent);
            m_ChooseFriendButton.onClick.RemoveListener(OnClickChooseFriend);
            m_SendMailButton.onClick.RemoveListener(OnClickSendMail);
        }

        private void OnCloseClick() {
            // Exceptions from Hide or from the callbacks are caught and ignored, so the back
            // action does not throw.
            try {
                Hide();
                HideCallback();
            } catch {
            }
        }

        private void OnSocketDeleteMail(int ret) {
            // Acts only while this panel is open and the result is 1.
            if (m_Canvas.enabled == true) {
                if (ret == 1) {
                    DebugHelper.LogErrorFormat("may need a success delete mail tip to show?");
                    OnCloseClick();
                }
            }
        }

        protected override void OnEnable() {
            base.OnEnable();

            m_ReceiverHeaderText.text = Localization.Get("介面文字/收件者");
            m_TitleHeaderText.text = Localization.Get("介面文字/標題");
            (m_TitleInput.placeholder as Text).text = Localization.Get("介面文字/寫信標題");
            m_ContentHeaderText.text = Localization.Get("介面文字/內文");
            (m_ContentInput.placeholder as Text).text = Localization.Get("介面文字/寫信內文");
            m_ChooseFriendText.text = Localization.Get("介面文字/同盟名單");
            m_SendMailButtonText.text = Localization.Get("介面文字/寄出");
        }

        public override void Show(params object[] args) {
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);

            ClientData.Instance.Socket_SendMail += OnSocketSendMail;
            ClientData.Instance.Socket_DeleteMail += OnSocketDeleteMail;

            GlobalBack.AddListener(OnCloseClick);
            // Stays off until CheckInputStatus sees both a receiver and a body.
            m_SendMailButton.interactable = false;

            // 重設寄件資料
            mReceiver = null;

            // The placeholder text depends only on whether FriendCount is above zero.
            bool canpick = ClientData.Instance.FriendCount > 0;

            m_ReceiverPlaceholder.text = Localization.Get(canpick ? "介面文字/寫信收件者" : "介面文字/寄信無同盟");
        }

        public override void Hide() {
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);

            ClientData.Instance.Socket_DeleteMail -= OnSocketDeleteMail;
            ClientData.Instance.Socket_SendMail -= OnSocketSendMail;

            GlobalBack.RemoveListener(OnCloseClick);

            // The fields are cleared on hide, so reopening the panel starts blank.
            m_ReceiverInput.text = string.Empty;
            m_TitleInput.text = string.Empty;
            m_ContentInput.text = string.Empty;

            mReceiver = null;
            // The chooser closes with this panel; its Hide does not call the callback.
            m_ChooseFriendPanel.Hide();
            // CommunityMailPanel reloads its mail list on this event.
            OnHide();
        }

        private void CheckInputStatus() {
            // Only plain spaces are removed; a body of "   " gives length 0 and keeps the button
            // disabled, while a tab or newline still counts.
            var content = m_ContentInput.text.Replace(" ", string.Empty);
            bool canSend = mReceiver != null && content.Length > 0;
            m_SendMailButton.interactable = canSend;
        }

        private void OnEndTitleInput(string value) {
            // The title is cut on end of edit through LimitNameChars with the same 20-character
            // cap.
            m_TitleInput.text = Tools._String.LimitNameChars(value, TITLE_MAX_CHARS);
        }

        private void OnEndInputContent(string value) {
            // The body keeps at most its first 50 characters, so 70 typed characters become 50 and
            // 10 stay 10; the button is checked again here and when a friend is chosen.
            string trim = value.Substring(0, Mathf.Min(value.Length, 50));
            m_ContentInput.text = trim;
            CheckInputStatus();
        }

        private void OnClickChooseFriend() {
            m_ChooseFriendPanel.Show(mChooseFriendCallback);
            // This panel fades out while the chooser is open, and OnChooseFriend brings it back.
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        private void OnClickSendMail() {
            StartWaitSendMail();
        }

        private void StartWaitSendMail() {
            // With no receiver, the button state is refreshed, the C0003 error is shown, and
            // nothing is sent.
            if (mReceiver == null) {
                CheckInputStatus();
                ErrorHandler.ShowError("C0003");
                return;
            }

            var data = new SendMailData();
            data.subject = m_TitleInput.text;
            data.content = m_ContentInput.text;
            data.to_fuid = mReceiver.UId;

            var jsonString = data.ToString();
            // For example, subject "Hi", content "Yo" and to_fuid "42" produce send_mail
            // {"subject":"Hi","content":"Yo","to_fuid":"42"}.
            string commandContent = string.Format("send_mail {0}", jsonString);

            SocketRequestFactory
                .Create(SocketReqMode.Default, commandContent)
                .SetContent(string.Empty)
                .Send();
        }

        private void StopWaitSendMail() {
            RequestBase.HideUI();
        }

        private void OnChooseFriend(FriendData _friend) {
            // Restores this panel for both a pick and a back press, which passes null.
            m_CanvasGroup.SetActiveWithAlpha(true);
            if (_friend == null) {
                return;
            }

            mReceiver = _friend;

            m_ReceiverInput.text = _friend.Name;
            CheckInputStatus();
        }

        private void OnSocketSendMail(int arg0) {
            // CommunityMailPanel's own send handler then switches to the Receive tab, which hides
            // this panel.
            StopWaitSendMail();

            LobbyModal.Instance.SystemMessageDialog.Show(
                Localization.Get("介面文字/訊息"),
                Localization.Get("介面文字/信件已寄出", "信件已寄出"));
        }

        /// <summary>
        /// Marked Serializable so that JsonUtility writes its three public fields as JSON keys in
        /// the order they are declared.
        /// </summary>
        [Serializable]
        private sealed class SendMailData {
            public string subject;
            public string content;
            public string to_fuid;

            public override string ToString() {
                return JsonUtility.ToJson(this);
            }
        }
    }
}
