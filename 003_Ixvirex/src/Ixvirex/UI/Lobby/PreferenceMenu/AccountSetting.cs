/*
 * Account settings panel that shows the player ID and whether a Facebook or Google account is
 * linked to the guest account, and lets the player link, unlink or switch to either one. Awake
 * loads localized labels and subscribes to the ClientData bind events. Start initializes both
 * social utilities, wires the buttons and the switch-account modal, applies the current bind list
 * and hides the panel. Clicks only send socket commands; the rows change only when BindSocialInfo
 * or UnbindSocialInfo run. The Status of mFacebook and mGooglePlus decides which branch each click
 * takes.
 */
using Ixvirex.UI.Lobby.SocialUtility;

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class AccountSetting : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Text m_AccountIDText;

        [SerializeField]
        private Text m_AccountID;

        [SerializeField]
        private Text m_AccountStatus;

        [SerializeField]
        private GamePlatfom m_Google;

        [SerializeField]
        private GamePlatfom m_Facebook;

        [SerializeField]
        private Text m_Description;

        [SerializeField]
        private Text m_ButtonText;

        [SerializeField]
        private Button m_SwitchAccBtn;

        /// <summary>
        /// Groups the button, account label and status label of one platform row.
        /// </summary>
        [Serializable]
        private class GamePlatfom
        {
            public Button Button;

            public Text Account;

            public Text Status;
        }

        /// <summary>
        /// Each utility holds its platform's Status, Email, Token and login callback. The auth
        /// callbacks below read Token after login.
        /// </summary>
        private FacebookUtility mFacebook = new FacebookUtility();

        private GooglePlusUtility mGooglePlus = new GooglePlusUtility();

        private WarningModal mWarningPanel;

        private SwitchAccModal mSwitchAccPanel;

        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            m_AccountIDText.text = Localization.Get("帳號設定/ID", "帳號ID") + ":";
            m_Description.text = Localization.Get("帳號設定/綁定說明");
            // mBindText is shown on a row with no linked account, and mUnBindText on a row with a
            // linked account.
            mBindText = Localization.Get("帳號設定/未綁定", "未綁定");
            mUnBindText = Localization.Get("帳號設定/解綁", "解綁");
            m_ButtonText.text = Localization.Get("帳號設定/切換帳號", "切換帳號");

            // These handlers are added in Awake and removed in OnDestroy, so updates are applied
            // even while the panel is hidden.
            ClientData.Instance.Event_GID_Info += SetAccountInfo;
            ClientData.Instance.Event_BindInfo += BindSocialInfo;
            ClientData.Instance.Event_UnBindInfo += UnbindSocialInfo;

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener
            (
                m_Canvas,
                m_CanvasGroup,
                0.4f
            );

            mShowTweener.Init();
        }

        protected override void Start()
        {
            base.Start();
            mFacebook.Init();
            mGooglePlus.Init();
            mWarningPanel = LobbyModal.Instance.WarningPanel;

            mSwitchAccPanel = LobbyModal.Instance.SwitchAccPanel;
            mSwitchAccPanel.Event_SwitchFacebook += SwitchToFacebook;
            mSwitchAccPanel.Event_SwitchGooglePlus += SwitchToGooglePlus;

            m_Facebook.Button.onClick.AddListener(OnFacebookButtonClick);
            m_Google.Button.onClick.AddListener(OnGooglePlusButtonClick);
            m_SwitchAccBtn.onClick.AddListener(() => LobbyModal.Instance.SwitchAccPanel.Show());

            // Applies the bind list ClientData already holds, so the rows are set without waiting
            // for the next event.
            SetAccountInfo(ClientData.Instance.GID_BindList);
            this.Hide();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_Facebook.Button.onClick.RemoveAllListeners();
            m_Google.Button.onClick.RemoveAllListeners();
            m_SwitchAccBtn.onClick.RemoveAllListeners();

            ClientData.Instance.Event_GID_Info -= SetAccountInfo;
            ClientData.Instance.Event_BindInfo -= BindSocialInfo;
            ClientData.Instance.Event_UnBindInfo -= UnbindSocialInfo;
            ClientData.Instance.Socket_GetPlayerInitialData -= this.RefreshAccountID;
        }

        void RefreshAccountID(int _res)
        {
            if (_res == 1)
            {
                SocketRequestFactory
                    .Create(SocketReqMode.Background, "do_guestID_info []")
                    .Send();
            }
        }

        public override void Show(params object[] args)
        {
            mShowTweener.Show();
            m_AccountID.text = ClientData.Instance.UserData.userid;
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }


        void SetAccountInfo(List<SocialPlatform> _gidInfo)
        {
            // Entries are applied in order, and a later entry for the same platform overwrites an
            // earlier one. An empty list changes no rows but still updates the status line.
            for (int i = 0; i < _gidInfo.Count; i++)
            {
                this.BindSocialInfo(_gidInfo[i]);
            }
            this.CheckAccountStatus();
        }

        void CheckAccountStatus()
        {
            // The red warning line appears only when both platforms are unbound; linking either
            // account hides it.
            if (mFacebook.Status == PlatformStatus.Unbind
                && mGooglePlus.Status == PlatformStatus.Unbind)
            {
                m_AccountStatus.enabled = true;
                m_AccountStatus.color = Color.red;
                // The key is built with a fixed 1, so it is the same key every time.
                string text_key = string.Format("帳號設定/狀態{0}", 1);
                m_AccountStatus.text = Localization.Get(text_key);
            }
            else
            {
                m_AccountStatus.enabled = false;
            }
        }

        /// <summary>
        /// Routes by platform name. Only "fb" and "google" are recognized; any other name is logged
        /// and leaves both rows unchanged.
        /// </summary>
        void BindSocialInfo(SocialPlatform _social)
        {
            switch (_social.Name)
            {
                case "fb":
                    this.SetFacebookInfo(_social);
                    break;
                case "google":
                    this.SetGoogleInfo(_social);
                    break;
                default:
                    DebugHelper.LogErrorFormat("未知的社群平台: {0}", _social.Name);
                    break;
            }
            this.CheckAccountStatus();
        }

        void UnbindSocialInfo(string _socialName)
        {
            switch (_socialName)
            {
                case "fb":
                    this.SetFacebookToUnbind();
                    break;
                case "google":
                    this.SetGoogleToUnbind();
                    break;
                default:
                    DebugHelper.LogErrorFormat("未知的社群平台: {0}", _socialName);
                    break;
            }
            this.CheckAccountStatus();
        }

        void SetGoogleToUnbind()
        {
            this.mGooglePlus.Status = PlatformStatus.Unbind;
            this.m_Google.Account.text = "Google+";
            this.m_Google.Status.text = this.mBindText;
            this.m_Google.Status.color = Color.red;
            this.m_Google.Button.image.sprite = SpriteSheet.GetSprite("btn_big_blue");
        }

        void SetFacebookToUnbind()
        {
            this.mFacebook.Status = PlatformStatus.Unbind;
            this.m_Facebook.Account.text = "Facebook";
            this.m_Facebook.Status.text = this.mBindText;
            this.m_Facebook.Status.color = Color.red;
            this.m_Facebook.Button.image.sprite = SpriteSheet.GetSprite("btn_big_blue");

        }

        void SetGoogleInfo(SocialPlatform _social)
        {
            this.mGooglePlus.Email = _social.UserID;
            // A null or empty UserID is treated as not linked. Email is assigned before this
            // check, so it takes that empty value.
            if (string.IsNullOrEmpty(_social.UserID))
            {
                SetGoogleToUnbind();
                return;
            }
            this.mGooglePlus.Status = PlatformStatus.Bind;
            this.m_Google.Account.text = _social.UserID;
            this.m_Google.Status.text = this.mUnBindText;
            this.m_Google.Status.color = Color.white;
            // Linked rows use the red button sprite and unlinked rows the blue one.
            this.m_Google.Button.image.sprite = SpriteSheet.GetSprite("btn_big_red");
        }

        void SetFacebookInfo(SocialPlatform _social)
        {
            this.mFacebook.Email = _social.UserID;
            if (string.IsNullOrEmpty(_social.UserID))
            {
                SetFacebookToUnbind();
                return;
            }
            this.mFacebook.Status = PlatformStatus.Bind;
            this.m_Facebook.Account.text = _social.UserID;
            this.m_Facebook.Status.text = mUnBindText;
            this.m_Facebook.Status.color = Color.white;
            this.m_Facebook.Button.image.sprite = SpriteSheet.GetSprite("btn_big_red");
        }

        void OnFacebookButtonClick()
        {
            if (this.mFacebook.Status == PlatformStatus.Unbind)
            {
                // Clearing the callback before adding one leaves exactly one, so a successful
                // login sends a single bind request even after earlier clicks.
                this.mFacebook.Event_OnAuthOK = null;
                this.mFacebook.Event_OnAuthOK += () =>
                {
                    // The command carries the platform tag first and the login token second.
                    string command = string.Format("do_guestID_bind [\"{0}\",\"{1}\"]", "fb", this.mFacebook.Token);
                    var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                    req.SetContent(string.Empty);
                    req.Send();
                };
                // The bind request is sent only from the callback, after authentication succeeds.
                this.mFacebook.Login();
                return;
            }
            else
            {
                // For a linked account, the unbind request is sent only after the player confirms
                // the warning.
                string titile = Localization.Get("帳號設定/警告");
                string warning = Localization.Get("帳號設定/解綁說明");
                mWarningPanel.Show(titile, warning);
                mWarningPanel.Event_Confirm += () =>
                {
                    string command = string.Format("do_guestID_unbind [\"{0}\"]", "fb");
                    var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                    req.SetContent(string.Empty);
                    req.Send();
                };
            }

        }

        void OnGooglePlusButtonClick()
        {
            if (this.mGooglePlus.Status == PlatformStatus.Unbind)
            {
                this.mGooglePlus.Event_OnAuthOK = null;
                this.mGooglePlus.Event_OnAuthOK += () =>
                {
                    //可以向 server 要求綁定 google
                    string command = string.Format("do_guestID_bind [\"{0}\",\"{1}\"]", "google", this.mGooglePlus.Token);
                    var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                    req.SetContent(string.Empty);
                    req.Send();
                };
                this.mGooglePlus.Login();
                return;
            }
            else
            {
                string titile = Localization.Get("帳號設定/警告");
                string warning = Localization.Get("帳號設定/解綁說明");
                mWarningPanel.Show(titile, warning);
                mWarningPanel.Event_Confirm += () =>
                {
                    string command = string.Format("do_guestID_unbind [\"{0}\"]", "google");
                    var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                    req.SetContent(string.Empty);
                    req.Send();
                };
            }
        }

        /// <summary>
        /// Called from the switch-account modal. It uses the same clear-then-add callback pattern
        /// but sends do_guestID_switch instead of a bind command.
        /// </summary>
        private void SwitchToFacebook()
        {
            this.mFacebook.Event_OnAuthOK = null;
            this.mFacebook.Event_OnAuthOK += () =>
            {
                string command = string.Format("do_guestID_switch [\"{0}\",\"{1}\"]", "fb", this.mFacebook.Token);
                var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                req.SetContent(string.Empty);
                req.Send();
            };
            this.mFacebook.Login();
        }

        private void SwitchToGooglePlus()
        {
            this.mGooglePlus.Event_OnAuthOK = null;
            this.mGooglePlus.Event_OnAuthOK += () =>
            {
                string command = string.Format("do_guestID_switch [\"{0}\",\"{1}\"]", "google", this.mGooglePlus.Token);
                var req = SocketRequestFactory.Create(SocketReqMode.Default, command);
                req.SetContent(string.Empty);
                req.Send();
            };
            this.mGooglePlus.Login();
        }

        /// <summary>
        /// Both labels are filled in Awake and stay empty until then.
        /// </summary>
        private string mBindText = string.Empty;
        private string mUnBindText = string.Empty;
    }
}
