/*
 * Builds the guild create/edit form. Awake fills the labels and sets up two CustomOption switches
 * whose callbacks write 1 or 0 into mApplyFor and mMemberInvite. Show resets both switches and
 * flags to on, remembers the page number passed in, and picks the confirm label from it. Confirm
 * reads the three input fields and sends a create request with the icon and both flags. Closing
 * through GlobalBack hides the panel and passes the remembered page to HideCallback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class GuildSettingPanel : PanelEx
    {
        /// <summary>
        /// A two-state switch made of an on object, an off object, two titles and a button. Init
        /// must run before clicks are handled, and Destroy removes the button listener.
        /// </summary>
        [Serializable]
        private class CustomOption
        {
            [SerializeField]
            private GameObject m_On;
            [SerializeField]
            private GameObject m_Off;
            [SerializeField]
            private Text m_OnTitle;
            [SerializeField]
            private Text m_OffTitle;
            [SerializeField]
            private Button m_Button;

            public bool IsOn { get; private set; }

            private Action<bool> mCallback;

            /// <summary>
            /// The callback is optional; with none, clicks only flip the visuals.
            /// </summary>
            public void Init(Action<bool> _callback = null)
            {
                mCallback = _callback;
                m_Button.onClick.AddListener(OnButton_Click);
            }

            public void Destroy()
            {
                m_Button.onClick.RemoveListener(OnButton_Click);
            }

            /// <summary>
            /// Sets state and visuals without calling the callback, so code can reset the switch
            /// without side effects.
            /// </summary>
            public void SetValue(bool _isOn)
            {
                IsOn = _isOn;
                m_On.SetActive(_isOn);
                m_Off.SetActive(!_isOn);
                // The title of the active side is white and the other is DisabledColor grey. For
                // example, SetValue(false) makes m_OffTitle white and m_OnTitle grey.
                m_OnTitle.color = _isOn ? Color.white : DisabledColor;
                m_OffTitle.color = _isOn ? DisabledColor : Color.white;
            }

            private void OnButton_Click()
            {
                // IsOn is flipped first, and SetValue then redraws for the new value before the
                // callback receives it.
                IsOn = !IsOn;
                SetValue(IsOn);
                if (mCallback != null)
                    mCallback(IsOn);
            }
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Text m_GuildNameText;
        [SerializeField]
        private Text m_GuildIconText;
        [SerializeField]
        private Text m_IntroductionText;
        [SerializeField]
        private Text m_bulletinText;
        [SerializeField]
        private Text m_GuildNameDefaultText;
        [SerializeField]
        private InputField m_GuildNameInputField;
        [SerializeField]
        private Text m_IntroductionDefaultText;
        [SerializeField]
        private InputField m_IntroductionInputField;
        [SerializeField]
        private Text m_BulletinDefaultText;
        [SerializeField]
        private InputField m_BulletinInputField;
        [SerializeField]
        private Image m_Icon;
        [SerializeField]
        private Image m_IconFrame;
        [SerializeField]
        private Image m_IconBackground;
        [SerializeField]
        private Image m_PreviewIcon;
        [SerializeField]
        private Image m_PreviewFrame;
        [SerializeField]
        private Image m_PreviewBackground;
        [SerializeField]
        private Text m_IconText;
        [SerializeField]
        private Text m_IconFrameText;
        [SerializeField]
        private Text m_IconBackgroundText;
        [SerializeField]
        private Text m_OpenJoinText;
        [SerializeField]
        private CustomOption m_OpenJoinToggle;
        [SerializeField]
        private Text m_OpenInviteText;
        [SerializeField]
        private CustomOption m_OpenInviteToggle;
        [SerializeField]
        private Text m_ConfirmButtonText;

        /// <summary>
        /// Defaults to a no-op so OnCloseClick can call it when no one has assigned a handler. It
        /// receives the page number remembered by Show.
        /// </summary>
        public Action<int> HideCallback = (a) => { };

        private string mGuildName;
        private string[] mIcon;
        private string mIntroduction;
        private string mBulletin;
        /// <summary>
        /// 1 means the option is on, 0 means off. Both start at 1, matching the switches Show turns
        /// on.
        /// </summary>
        private int mApplyFor = 1;
        private int mMemberInvite = 1;
        private int mPreviousPage;
        /// <summary>
        /// Grey used for the title of the inactive side of each switch.
        /// </summary>
        private static readonly Color DisabledColor = new Color(0.63f, 0.63f, 0.63f);

        protected override void Awake()
        {
            base.Awake();
            m_GuildNameText.text = Localization.GetFormat("介面文字/名稱");
            m_GuildIconText.text = Localization.GetFormat("介面文字/徽章");
            m_IntroductionText.text = Localization.GetFormat("介面文字/介紹");
            m_bulletinText.text = Localization.GetFormat("介面文字/公告");
            m_GuildNameDefaultText.text = "請輸入公會名稱";
            m_IntroductionDefaultText.text = "請輸入公會介紹";
            m_BulletinDefaultText.text = "請輸入公會公告";
            m_IconText.text = Localization.GetFormat("介面文字/圖案");
            m_IconFrameText.text = Localization.GetFormat("介面文字/花紋");
            m_IconBackgroundText.text = Localization.GetFormat("介面文字/底色");
            m_OpenInviteToggle.Init(OnValueChanged_OpenInvite);
            m_OpenJoinToggle.Init(OnValueChanged_OpenJoin);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_OpenInviteToggle.Destroy();
            m_OpenInviteToggle.Destroy();
        }

        private void OnCloseClick()
        {
            try
            {
                // If Hide throws, the exception is discarded and HideCallback is skipped.
                Hide();
                HideCallback(mPreviousPage);
            }
            catch
            {

            }
        }
        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
            // SetValue does not run the callbacks, so the two flags are reset explicitly below to
            // stay in step with the switches.
            m_OpenInviteToggle.SetValue(true);
            m_OpenJoinToggle.SetValue(true);
            mMemberInvite = 1;
            mApplyFor = 1;
            // The first argument is both remembered for HideCallback and used to pick the button
            // label. For example, Show(1) labels it with the localized create text, and closing
            // then calls HideCallback(1). Any other value labels it save.
            var _type = DataExtension.GetInt(args, 0);
            mPreviousPage = _type;
            if (_type == 1)
            {
                m_ConfirmButtonText.text = Localization.GetFormat("介面文字/建立");
            }
            else
            {
                m_ConfirmButtonText.text = "保存";
            }

            // Removed again in Hide, so the back action reaches this panel only while it is
            // visible.
            GlobalBack.AddListener(OnCloseClick);
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            GlobalBack.RemoveListener(OnCloseClick);
        }
        public void ConfirmButton_OnClick()
        {
            // The current texts are read at click time, so edits made after opening are included.
            mGuildName = m_GuildNameInputField.text;
            mIntroduction = m_IntroductionInputField.text;
            mBulletin = m_BulletinInputField.text;
            GuildUtility.GuildCreate(mGuildName, mIcon, mIntroduction, mBulletin, mApplyFor, mMemberInvite);
            // The result of the create request is delivered to Socket_GuildCreate.
            ClientData.Instance.Socket_GuildCreate += Socket_GuildCreate;
            Debug.LogWarningFormat("Name= {0} , Introduction= {1} , Bulletin= {2}", mGuildName, mIntroduction, mBulletin);
        }

        private void Socket_GuildCreate(SGuildCreate data)
        {
            if (data.IsSucceed)
            {
            }

        }
        private void OnValueChanged_OpenJoin(bool _isOn)
        {
            // On gives 1, off gives 0. The value is sent as the apply-for argument of the next
            // create request.
            mApplyFor = _isOn ? 1 : 0;
            Debug.LogWarning(_isOn + "mApplyFor = " + mApplyFor);
        }

        private void OnValueChanged_OpenInvite(bool _isOn)
        {
            // On gives 1, off gives 0. The value is sent as the member-invite argument of the next
            // create request.
            mMemberInvite = _isOn ? 1 : 0;
            Debug.LogWarning(_isOn + "mMemberInvite = " + mMemberInvite);
        }


    }
}
