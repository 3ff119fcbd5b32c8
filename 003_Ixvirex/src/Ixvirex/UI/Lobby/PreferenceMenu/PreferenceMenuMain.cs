/*
 * Runs the lobby's settings menu. Awake wires each menu button to a handler that switches the
 * lobby page, and all but the sign-in handler first log an analytics event under the "選單"
 * category. Awake also builds one tweener that slides the player-info button and the banner scroll
 * up from below and brings in the panel; Show and Hide only drive that tweener. Some buttons are
 * hidden depending on a server toggle and on ClientData.ReviewFlag, and the title and description
 * texts are localized by array index.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class PreferenceMenuMain : PanelEx
    {
        /// <summary>
        /// How far below their resting Y the tweened elements start. For example, the player-info
        /// button moves from -724 (-624 - 100) up to -100.
        /// </summary>
        private const float BUTTON_Y_OFFSET = 624f;

        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private Button m_PlayerInfoButton;
        [SerializeField] private Button m_RewardSNButton;
        [SerializeField] private Button m_CustomerServiceButton;
        [SerializeField] private Button m_AccountSettingButton;
        [SerializeField] private Button m_GameSettingButton;
        [SerializeField] private Button m_AuthenticateButton;
        [SerializeField] private Button m_LogoutButton;
        [SerializeField] private Button m_InviteCodeButton;
        [SerializeField] private ScrollRect m_BannerScroll;
        [SerializeField] private Text[] m_TitleTexts;
        [SerializeField] private Text[] m_DescriptionTexts;

        private RectTransform mPlayerInfoButtonTransform;
        private RectTransform mBannerTransform;
        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            base.Awake();
            // Shows the invite-code button only when the server toggle inputInviteCode is on.
            // False is passed as the second argument. This result is read again when
            // ClientData.ReviewFlag is applied below, so this line must run first.
            m_InviteCodeButton.gameObject.SetActive(ClientData.Instance.IsToggle(ServerToggleType.inputInviteCode.ToString(), false));
            m_PlayerInfoButton.onClick.AddListener(PlayerInfoCallback);
            m_RewardSNButton.onClick.AddListener(RewardCallback);
            m_CustomerServiceButton.onClick.AddListener(ReportCallback);
            m_AccountSettingButton.onClick.AddListener(AccountSettingCallback);
            m_GameSettingButton.onClick.AddListener(SettingCallback);
            m_AuthenticateButton.onClick.AddListener(LoginCallback);
            m_LogoutButton.onClick.AddListener(LogoutCallback);
            m_InviteCodeButton.onClick.AddListener(InviteCodeCallback);
            // The RectTransforms are cached here because the tweener needs them to animate the Y
            // position.
            mPlayerInfoButtonTransform = m_PlayerInfoButton.GetComponent<RectTransform>();
            mBannerTransform = m_BannerScroll.GetComponent<RectTransform> ();

            // The tweener is built once here and reused by every Show and Hide; all tweens must be
            // added before Init is called.
            mShowTweener = new LobbyPageTweener(0.4f);
            mShowTweener.AddTweenPosY(mPlayerInfoButtonTransform, -BUTTON_Y_OFFSET-100f, -100f);
            // The banner travels from -674 to -50 and is the only tween given the extra 0.05f
            // argument.
            mShowTweener.AddTweenPosY(mBannerTransform, -BUTTON_Y_OFFSET-50f, -50f,0.05f);
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            mShowTweener.Init();

            // While ClientData.ReviewFlag is set, the reward, customer-service and account-setting
            // buttons are hidden.
            m_RewardSNButton.gameObject.SetActive(!ClientData.ReviewFlag);
            m_CustomerServiceButton.gameObject.SetActive(!ClientData.ReviewFlag);
            m_AccountSettingButton.gameObject.SetActive(!ClientData.ReviewFlag);
            // The invite-code button stays visible only if the server toggle turned it on and
            // ClientData.ReviewFlag is not set.
            m_InviteCodeButton.gameObject.SetActive(m_InviteCodeButton.gameObject.activeSelf && !ClientData.ReviewFlag);
            LocalizeText();
        }

        /// <summary>
        /// Each key is a prefix plus the element index. For example, title element 2 gets "設定選單/2"
        /// and the description at index 2 gets "設定選單提示/2". Both loops take their count from
        /// m_TitleTexts.Length.
        /// </summary>
        private void LocalizeText()
        {
            for (int i = 0; i < m_TitleTexts.Length; i++)
            {
                m_TitleTexts[i].text = Localization.Get("設定選單/" + i.ToString());
            }
            for (int i = 0; i < m_TitleTexts.Length; i++)
            {
                m_DescriptionTexts[i].text = Localization.Get("設定選單提示/" + i.ToString());
            }
        }

        /// <summary>
        /// Removes exactly the handlers that Awake added, one for each button.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_PlayerInfoButton.onClick.RemoveListener(PlayerInfoCallback);
            m_RewardSNButton.onClick.RemoveListener(RewardCallback);
            m_CustomerServiceButton.onClick.RemoveListener(ReportCallback);
            m_AccountSettingButton.onClick.RemoveListener(AccountSettingCallback);
            m_GameSettingButton.onClick.RemoveListener(SettingCallback);
            m_AuthenticateButton.onClick.RemoveListener(LoginCallback);
            m_LogoutButton.onClick.RemoveListener(LogoutCallback);
            m_InviteCodeButton.onClick.RemoveListener(InviteCodeCallback);
        }

        /// <summary>
        /// The args are ignored. Setting verticalNormalizedPosition to 1 scrolls the banner list
        /// back to its top every time the menu opens.
        /// </summary>
        public override void Show(params object[] args)
        {
            mShowTweener.Show();
            m_BannerScroll.verticalNormalizedPosition = 1;
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }

        /// <summary>
        /// Each of these handlers logs a "選單" event with the item's label, then asks the lobby
        /// singleton to switch to the matching page.
        /// </summary>
        public void PlayerInfoCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "個人資訊");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo);
        }

        public void RewardCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "獎勵序號");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.AwardReceipt);
        }

        public void ReportCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "聯絡客服");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Report);
        }

        public void AccountSettingCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "帳號綁定");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.AccountSetting);
        }

        public void SettingCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "遊戲設定");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSetting);
        }

        /// <summary>
        /// Unlike the other handlers, this one switches to the authentication page without logging
        /// an analytics event.
        /// </summary>
        public void LoginCallback()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Authentication);
        }

        public void LogoutCallback()
        {

        }

        public void InviteCodeCallback()
        {
            GoogleAnalyticsHelper.LogEvent("選單", "邀請碼");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.InviteCode);
        }
    }
}
