/*
 * Drives the lobby's left-side menu. When a menu toggle turns on, the lobby switches to that
 * toggle's page; other code calls back in to mirror the current page on the toggles and to light
 * per-page notice icons. Awake localizes the titles, hides entries tied to ClientData.ReviewFlag,
 * builds an alpha fade and subscribes to guild-detail pushes. Show and Hide then fade the panel,
 * swap the dark overlay, run or stop the chip animation and info panel, and re-add or drop that
 * subscription. Guild pushes set hasGuild, which decides where the guild toggle leads.
 */
namespace Ixvirex {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    // 大廳左側選單列
    [AddComponentMenu("GunsRush/UI/Lobby/MainMenu/MainMenuPanel")]
    public class MainMenuPanel : PanelEx {

        public ToggleExGroup menuToggleGroup { get { return m_ToggleGroup; } }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private ToggleExGroup m_ToggleGroup;
        //Anim
        [SerializeField]
        private UltraAnim m_GetChipAnim;
        [SerializeField]
        private Image m_BlackHoverImage;

        [Header("Toggles")]
        [SerializeField]
        private ToggleEx m_GameToggle;
        [SerializeField]
        private ToggleEx m_MissionToggle;
        [SerializeField]
        private ToggleEx m_MembersToggle;
        [SerializeField]
        private ToggleEx m_ArmoryToggle;
        [SerializeField]
        private ToggleEx m_StoreToggle;
        [SerializeField]
        private ToggleEx m_CommunityToggle;
        [SerializeField]
        private ToggleEx m_PurchaseToggle;
        [SerializeField]
        private ToggleEx m_GuildToggle;

        [SerializeField]
        private GameObject m_AnnounceButtonRoot;
        [SerializeField]
        private GameObject m_FacebookLinkButton;

        [SerializeField]
        private MenuNotice m_MenuNotice;

        [SerializeField]
        private UnityEngine.UI.Text m_StartGameTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_MembersTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_MissionsTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_CommunityTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_StoreTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_BillTitle;
        [SerializeField]
        private UnityEngine.UI.Text m_GuildTitle;
        [SerializeField]
        private UI.Lobby.Information.InformationManager m_InfoPanel;

        private LobbyPageTweener mShowTweener;

        /// <summary>
        /// Returns the first toggle in the group's active set, or null when none is on;
        /// MenuToggles_OnValueChanged uses that null to tell that the menu was fully cleared.
        /// </summary>
        private UnityEngine.UI.ToggleEx activeToggle
        {
            get
            {
                if (m_ToggleGroup.AnyTogglesOn()) {
                    using (var e = m_ToggleGroup.ActiveToggles().GetEnumerator()) {
                        if (e.MoveNext()) {
                            return e.Current;
                        }
                    }
                }

                return null;
            }
        }

        protected override void Awake() {
            m_StartGameTitle.text = Localization.Get("標題/開戰");
            m_MembersTitle.text = Localization.Get("標題/成員");
            m_MissionsTitle.text = Localization.Get("標題/任務");
            m_CommunityTitle.text = Localization.Get("標題/組織同盟");
            m_StoreTitle.text = Localization.Get("標題/商店");
            m_BillTitle.text = Localization.Get("標題/儲值");
            //公會
            m_GuildTitle.text = Localization.Get("介面文字/公會標題");

            //審核模式下 FB相關的按鈕全部關掉
            m_FacebookLinkButton.gameObject.SetActive(!ClientData.ReviewFlag);
            // The mission and community toggles are hidden under the same review flag as the
            // Facebook button.
            m_MissionToggle.gameObject.SetActive(!ClientData.ReviewFlag);
            m_CommunityToggle.gameObject.SetActive(!ClientData.ReviewFlag);
            // The info panel is only touched here when it is assigned.
            if (null != m_InfoPanel) {
                m_InfoPanel.gameObject.SetActive(!ClientData.ReviewFlag);
            }

            // The fade takes 0.2 seconds and changes only alpha; Init has to run before the first
            // Show, which displays the panel right away.
            mShowTweener = LobbyPageTweener.CreateAlphaOnlyTweener(m_Canvas, m_CanvasGroup, 0.2f);
            mShowTweener.Init();
            // Cached once so that OpenFacebookPage and WaitToOpenLink lock and unlock the same
            // button.
            mFBLinkButton = m_FacebookLinkButton.GetComponent<Button>();
            mShowTweener.Show();
            // Subscribed in Awake, removed in Hide and added again in Show.
            ClientData.Instance.Socket_GuildDetail += Socket_GuildDetail;
        }
        
        protected override void Start() {
            // Starts the chip animation on first activation; Show replays it on later returns and
            // Hide stops it.
            m_GetChipAnim.PlaySection("play", -1);
        }

        public override void Show(params object[] args) {
            mShowTweener.Show();
            m_BlackHoverImage.enabled = false;
            m_GetChipAnim.PlaySection("play", -1);
            m_InfoPanel.Show();
            // Removing the handler first keeps a single subscription even when Show runs
            // repeatedly without Hide, because removing a handler that isn't attached does
            // nothing.
            ClientData.Instance.Socket_GuildDetail -= Socket_GuildDetail;
            ClientData.Instance.Socket_GuildDetail += Socket_GuildDetail;
        }

        public override void Hide() {
            mShowTweener.Hide();
            // The black overlay image is enabled while the panel is hidden and disabled while it
            // is shown.
            m_BlackHoverImage.enabled = true;
            m_GetChipAnim.Stop();
            m_InfoPanel.Hide();
            ClientData.Instance.Socket_GuildDetail -= Socket_GuildDetail;
        }

        /// <summary>
        /// Overload for events that pass the toggle; the argument is ignored and the active toggle
        /// is looked up from the group instead.
        /// </summary>
        public void MenuToggles_OnValueChanged(UnityEngine.UI.ToggleEx toggle, bool value) {
            MenuToggles_OnValueChanged(value);
        }

        // 切換頁得時候把Menu上面的也切一下，Ex game cs絕對不能呼叫
        public void ForceSetPageToggle(LobbyPage page)
        {
            // Sets the toggle matching the page. Related sub-pages share one toggle, for example
            // StoreMallItem lights the store toggle. Main turns every toggle off, and any page not
            // listed leaves the menu unchanged.
            switch (page)
            {
                case LobbyPage.Mission:
                    m_MissionToggle.SetUI(true);
                    return;
                case LobbyPage.Members:
                    m_MembersToggle.SetUI(true);
                    return;
                case LobbyPage.Warehouse:
                    m_ArmoryToggle.SetUI(true);
                    return;
                case LobbyPage.CommunityMain:
                case LobbyPage.CommunityFriend:
                case LobbyPage.CommunityMail:
                    m_CommunityToggle.SetUI(true);
                    return;
                case LobbyPage.Store:
                case LobbyPage.StoreMallItem:
                    m_StoreToggle.SetUI(true);
                    return;
                case LobbyPage.GameMode:
                case LobbyPage.SinglePlayRole:
                case LobbyPage.GameSelectRole:
                    m_GameToggle.SetUI(true);
                    return;
                case LobbyPage.Iap:
                    m_PurchaseToggle.SetUI(true);
                    return;
                case LobbyPage.Guild:
                case LobbyPage.ChooseGuild:
                    m_GuildToggle.SetUI(true);
                    return;
                case LobbyPage.Main:
                    m_ToggleGroup.SetAllTogglesOff();
                    return;

            }
        }

        /// <summary>
        /// 顯示紅點
        /// </summary>
        /// <param name="page"></param>
        /// <param name="value"></param>
        public void SetPageNotice(LobbyPage page, bool value)
        {
            // Each page maps to a fixed slot of MenuNotice.NoticeIcons, so the inspector array
            // needs at least seven icons in this order: game, members, mission, warehouse,
            // community, store, guild. Sub-pages such as CommunityFriend fall to the default and
            // only log a warning.
            switch (page)
            {
                case LobbyPage.GameMode:
                    m_MenuNotice.NoticeIcons[0].enabled = value;
                    return;
                case LobbyPage.Members:
                    m_MenuNotice.NoticeIcons[1].enabled = value;
                    return;
                case LobbyPage.Mission:
                    m_MenuNotice.NoticeIcons[2].enabled = value;
                    return;
                case LobbyPage.Warehouse:
                    m_MenuNotice.NoticeIcons[3].enabled = value;
                    return;
                case LobbyPage.CommunityMain:
                    m_MenuNotice.NoticeIcons[4].enabled = value;
                    return;
                case LobbyPage.Store:
                    m_MenuNotice.NoticeIcons[5].enabled = value;
                    return;

                case LobbyPage.Guild:
                    m_MenuNotice.NoticeIcons[6].enabled = value;
                    return;
                default:
                    DebugHelper.LogWarningFormat("尚未處理的紅點提示: {0}", page.ToString());
                    return;
            }
        }
        /// <summary>
        /// Serializable so the icon array is filled in the inspector as one nested field.
        /// </summary>
        [System.Serializable]
        class MenuNotice {
            public Image[] NoticeIcons;
        }

        /// <summary>
        /// The target page is chosen by the active toggle's GameObject name. A toggle object
        /// renamed in the scene reaches the default branch, which only logs.
        /// </summary>
        public void MenuToggles_OnValueChanged(bool value) {
            var toggle = activeToggle;

            if (value) {
                switch (toggle.name) {
                    case "GameToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.GameMode);
                        break;
                    case "MembersToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Members, false);
                        break;
                    case "MissionToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Mission);
                        break;
                    case "ArmoryToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Warehouse);
                        break;
                    case "CompanyToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Company);
                        break;
                    case "StoreToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Store);
                        break;
                    case "PurchaseToggle":
                        Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
                        break;
                    case "GuildToggle":                        
                        // hasGuild picks the target: without a guild the player goes to guild
                        // selection, with one to the guild page.
                        if (!hasGuild) {   
                            Lobby.Instance.SwitchPage(LobbyPage.ChooseGuild);
                        } else {
                            Lobby.Instance.SwitchPage(LobbyPage.Guild);
                        }
                        hasGuild = !hasGuild;   

                        break;

                    default:
                        DebugHelper.LogWarningFormat("尚未處理的Menu Toggle: {0}", toggle.name);
                        break;
                }
            } else {
                // A false event returns to Main only when the group has no toggle on. A toggle
                // switching off while another is on therefore does not override that other
                // toggle's page.
                if (toggle == null) {
                    // Main menu effect when toggle is off
                    Lobby.Instance.SwitchPage(LobbyPage.Main);
                }
            }
        }
        private bool hasGuild;

        static Dictionary<string, int> awb;
        /// <summary>
        /// Any non-null guild detail marks the player as in a guild; a null push clears the flag.
        /// </summary>
        public void Socket_GuildDetail(GuildUnit _data) {
            if (_data != null) {
                hasGuild = true;

            } else {
                hasGuild = false;

            }
        }

        public void Option() {
            GoogleAnalyticsHelper.LogEvent("選單", "選單入口點擊");
            Lobby.Instance.SwitchPage(LobbyPage.PreferenceMenu);
        }

        public void NewsButton_OnClick() {
            GoogleAnalyticsHelper.LogEvent("最新消息事件", "最新消息入口點擊");
            Lobby.Instance.SwitchPage(LobbyPage.News);
        }

        private Button mFBLinkButton;

        /// <summary>
        /// The button is made non-interactable first, and WaitToOpenLink re-enables it one second
        /// later, so repeated taps within that second don't open the page again.
        /// </summary>
        public void OpenFacebookPage() {
            mFBLinkButton.interactable = false;
            GoogleAnalyticsHelper.LogEvent("Facebook社群", "FB粉絲團連結點擊");
            CheckAndSend("YOUR_FACEBOOK_PAGE_ID");
            StartCoroutine(WaitToOpenLink(1));
        }

        public void OpenDirectPurchasePage() {
        }

        public void Iap() {
            Lobby.Instance.SwitchPage(LobbyPage.Iap,1);
        }

        private IEnumerator WaitToOpenLink(int sec) {
            yield return new WaitForSeconds(sec);
            mFBLinkButton.interactable = true;
        }

        private void CheckAndSend(string _msg)
        {
            string urlName = string.Empty;
            urlName = "com.facebook.katana";
            bool haveApp = Platform.haveInstalledApp(urlName);
            if (haveApp)
            {
                string strMsg = string.Format("fb://page/{0}", _msg);
                Application.OpenURL(strMsg);
            }
            else
            {
                Application.OpenURL("https://fanpage.example/");
            }
        }
    }
}
