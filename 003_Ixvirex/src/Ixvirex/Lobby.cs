/*
 * Drives the lobby screen as a scene-wide singleton: it switches between pages held in a
 * serialized array indexed by the LobbyPage enum, maps the back action of each page to a target
 * page, and updates the top info bar, title, chat panel and a fading back button after every
 * switch. Awake and Start subscribe to socket, location, URI and dispatcher events, and OnDestroy
 * undoes them. Update polls the network ping to drive a signal-strength display. A set of static
 * helpers maps ranks, tags, elements, currencies and item ids to sprites, colors and file names
 * for other UI code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [AddComponentMenu("GunsRush/UI/Lobby/Lobby")]
    public class Lobby : MonoBehaviour
    {
        /// <summary>
        /// Tag keys matched by GetTagSprite; each one selects a sprite, and any other non-empty
        /// value only logs a warning.
        /// </summary>
        public const string TAG_NEW = "new";
        public const string TAG_HOT = "hot";
        public const string TAG_OFF = "off";
        public const string TAG_OFF_DETAIL = "off2";
        public const string TAG_TOP1 = "topone";
        public const string TAG_TOP2 = "toptwo";
        public const string TAG_TOP3 = "topthree";
        public const string TAG_LIMITED_TIME = "limit";
        public const string TAG_LIMITOFF = "limitoff";
        public const string TAG_LIMITED_NUM = "onlyone";

        /// <summary>
        /// Six rank colors, looked up by GetRankColor. Ranks 0 and 1 share index 0, and rank 6 and
        /// every out-of-range rank share index 5.
        /// </summary>
        public static readonly Color[] ITEM_LEVEL_COLORS = new Color[]
        {
            new Color(180f / 255f, 180f / 255f, 180f / 255f),
            new Color(0f, 120f / 255f, 180f / 255f),
            new Color(0f, 140f / 255f, 0f),
            new Color(160f / 255f, 60f / 255f, 200f / 255f),
            new Color(1f, 240f / 255f, 120f / 255f),
            new Color(240f / 255f, 0f, 0f)
        };

        public static readonly Color ORANGE_COLOR = new Color(1, .7058824f, 0, 1);
        public static readonly Color YELLOW_COLOR = new Color(1, 1, .78431374f, 1);
        public static readonly Color GREEN_COLOR = new Color(.39215687f, 1, 0, 1);
        public static readonly Color GRAY_COLOR = new Color(.627451f, .627451f, .627451f, 1);
        public static readonly Color BORDER_COLOR = new Color(0.3764706f, 0.3764706f, 0.3764706f);
        public static readonly Color INVISIBLE_COLOR = new Color(1, 1, 1, 0);
        public static readonly Color LOCK_COLOR = new Color(0.5f, 0.5f, 0.5f, 1);

        public static readonly Vector2 CELL_SELECTED_SIZE = new Vector2(328, 328);
        public static readonly Vector2 CELL_UNSELECTED_SIZE = new Vector2(288, 288);

        /// <summary>
        /// Shared instance
        /// </summary>
        private static Lobby SharedInstance;

        /// <summary>
        /// One page per LobbyPage value; SwitchPage and the back-action array use the enum's
        /// integer value as the index, so the array order must match the enum.
        /// </summary>
        [SerializeField]
        private PanelEx[] m_Pages;

        [SerializeField]
        private MainMenuPanel m_MainMenuPanel;

        [SerializeField]
        private UI.Lobby.Chat.ChatPanel m_ChatPanel;

        [SerializeField]
        private Button m_BackButton;

        [SerializeField]
        private ImageEx m_BackButtonSensor;

        [SerializeField]
        private UI.Lobby.WeaponStudio m_WeaponStudio;

        [SerializeField]
        private UI.Lobby.ChestStudio m_ChestStudio;

        [SerializeField]
        private UI.Lobby.PreloadBundlePanel m_PreloadBundlePanel;

        /// <summary>
        /// Minimum seconds between ping checks in CheckProxySignal; with 0.5 the display refreshes
        /// at most twice a second, whatever the frame rate.
        /// </summary>
        private float mCheckSignalFrequency = 0.5f;
        private Image mBackButtonImage;
        private LobbyPage mCurrentPage;
        private LobbyPage mPreviousPage;
        /// <summary>
        /// Alpha tween for the back button image, built once in InitBackButton and reused in both
        /// directions because auto-kill is off.
        /// </summary>
        private DG.Tweening.Tween mBackButtonTween;
        /// <summary>
        /// Per-page one-shot back overrides, indexed like m_Pages; PageBackProcess runs and clears
        /// an entry, and SwitchPage clears the entry of the page being left.
        /// </summary>
        private System.Action[] mEvent_OnPageBack;

        #region UI

        [SerializeField]
        private Image mSignalWeakImage;
        [SerializeField]
        private List<Image> m_Signals;
        [SerializeField]
        private Text m_Ping;

        [SerializeField]
        private GameObject m_LobbySignal;

        /// <summary>
        /// Time.time of the last ping check; starts at 0 so the first check happens once the
        /// interval has passed after scene load.
        /// </summary>
        private float mLastTimeCheckSignal = 0;
        /// <summary>
        /// Last level applied by SetSignal; used to skip the color and bar updates when the level
        /// has not changed.
        /// </summary>
        private NetworkSignal mLastTimeSignalLevel;


        [SerializeField]private TopInfoPanel m_TopInfo;
        #endregion

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        /// <value>The shared instance.</value>
        public static Lobby Instance
        {
            get { return SharedInstance; }
        }

        /// <summary>
        /// Gets the current page
        /// </summary>
        public LobbyPage currentPage
        {
            get { return mCurrentPage; }
        }

        /// <summary>
        /// Gets the previous page.
        /// </summary>
        /// <value>The previous page.</value>
        public LobbyPage previousPage
        {
            get { return mPreviousPage; }
        }

        /// <summary>
        /// Tells if player is in mission relative page
        /// </summary>
        /// <value><c>true</c> if at mission; otherwise, <c>false</c>.</value>
        public bool atMissionPage
        {
            // Covers the same three pages that make DoPageActionBeforeSwitch raise
            // LobbyEventDispatcher.OnMissionPage.
            get
            {
                return mCurrentPage == LobbyPage.Mission
                    || mCurrentPage == LobbyPage.MissionList
                    || mCurrentPage == LobbyPage.Attendance;
            }
        }

        public UI.Lobby.WeaponStudio WeaponStudio
        {
            get { return m_WeaponStudio; }
        }

        public UI.Lobby.ChestStudio ChestStudio
        {
            get { return m_ChestStudio; }
        }

        /// <summary>
        /// Written only in DoPageActionBeforeSwitch, from the switch arguments of MultiPlayGame or
        /// GameSelectRole. Read when building the MultiPlayGame title and when going back from
        /// GameSelectRole.
        /// </summary>
        public bool IsCustomGame
        {
            get;
            private set;
        }

        public bool BackButtonVisible
        {
            // The getter uses activeInHierarchy while the setter uses SetActive, so setting true
            // can still read back false if a parent object is inactive.
            get { return m_BackButton.gameObject.activeInHierarchy; }
            set { m_BackButton.gameObject.SetActive(value); }
        }

        private void Awake()
        {
            // Both page fields start at Main, so the first SwitchPage call hides the Main page,
            // and a SwitchPage(Main) call before any other switch does nothing.
            SharedInstance = this;
            mCurrentPage = LobbyPage.Main;
            mPreviousPage = LobbyPage.Main;

            InitBackButton();
            // GlobalBack routes hardware and UI back requests to PageBackProcess; the back button
            // itself calls GlobalBack.OnBack (see InitBackButton), so both paths share one
            // handler.
            GlobalBack.AddListener(PageBackProcess);
            ClientData.Instance.Event_LocationUpdate += SendLocationToServer;
            LobbyEventDispatcher.Event_SetPageNotice += SetPageNotice;

            GD_Extension.AddMissingComponent<EnergyRegainer>(gameObject);

            AudioMixerManager.Instance.PlayMusic("LobbyMusic", "music/lobby_music");
            SpriteSheet.LoadFromResource("SpriteSheets/Iap");
            GoogleAnalyticsHelper.LogLobby(TutorialSwitch.IsTutorialCompleted(), ClientData.Instance.UserData.level);

            // login events
            RegisterLoginEvent();
            m_ChatPanel.Show();
            m_PreloadBundlePanel.Show();

            TeamInfo.Instance.IsTeamCreated = false;
            // Sized from m_Pages so that every page index that SwitchPage uses is also a valid
            // index here.
            mEvent_OnPageBack = new System.Action[m_Pages.Length];
        }

        private void Start()
        {
            // This handler ignores its bool argument and starts a location update only when the
            // location preference is on.
            Ixvirex.Game.GameEventDispatcher.Event_OnLocationChanged += GameEventDispatcher_Event_OnLocationChanged;
            Ixvirex.UI.Lobby.TeamInvitePanel.CanBeInvited = true;

            if (ClientData.Instance.NeedShowRatingDialog)
            {
                RatingHelper.ShowDialog();
            }

            // Sets the signal widgets to their starting state before Update begins calling
            // CheckProxySignal.
            InitSignal();

            // 不等後伺服器回應，馬上送出位置情報
            StartCoroutine(ClientData.Instance.UpdateDeviceLocation_co());
            // Startup_co waits one second before handling any pending launch URI and only then
            // subscribes to later URIs.
            StartCoroutine(Startup_co());
            // Sets the GameMode menu notice from the bonus activity state; it runs again each time
            // the lobby returns to Main.
            CheckBonusAvtivity();
        }

        private void GameEventDispatcher_Event_OnLocationChanged(bool _enable)
        {
            // The handler's _enable argument is not used; only the saved preference decides
            // whether a location update is sent.
            if (PlayerPrefsManager.LocationActivated)
            {
                StartCoroutine(ClientData.Instance.UpdateDeviceLocation_co());
            }
        }

        private void Update()
        {
            CheckProxySignal();
        }

        private void OnDestroy()
        {
            // Mirrors the subscriptions made in Awake and Start so that static events do not keep
            // calling a destroyed lobby.
            Ixvirex.Game.GameEventDispatcher.Event_OnLocationChanged -= GameEventDispatcher_Event_OnLocationChanged;
            Ixvirex.UI.Lobby.TeamInvitePanel.CanBeInvited = false;
            // The tween was created with auto-kill off, so it has to be killed here or it would
            // stay alive after the lobby is gone.
            DG.Tweening.TweenExtensions.Kill(mBackButtonTween);
            mBackButtonTween = null;
            SharedInstance = null;

            GlobalBack.RemoveListener(PageBackProcess);
            ClientData.Instance.Event_LocationUpdate -= SendLocationToServer;

            // clear all events
            LobbyEventDispatcher.RemoveAllListener();

            m_BackButton.onClick.RemoveAllListeners();

            SpriteSheet.Unload("SpriteSheets/Iap", true);

            Resources.UnloadUnusedAssets();
            PageTweenerBase.KillAll();

            GlobalBack.Clear();
            UnregisterLoginEvent();
        }

        #region Back Button

        /// <summary>
        /// 1. cache the back button's Image component
        /// 2. set the mBackButtonImage's color to invisible !important
        /// 3. create tweener
        /// 4. add back button's click handler to GlobalBack.OnBack()
        /// </summary>
        private void InitBackButton()
        {
            mBackButtonImage = m_BackButton.GetComponent<Image>();
            mBackButtonImage.color = new Color(1, 1, 1, 0);

            // Tweens a value from 0 to 1 over 0.4 seconds into BackButtonTween_Execute, which
            // writes it to the image alpha. It is paused at once and is played forward or backward
            // only by DoPageActionAfterSwitch.
            mBackButtonTween = DG.Tweening.DOTween.To(BackButtonTween_Execute, 0, 1, 0.4f);
            mBackButtonTween.OnPlay(BackButtonTween_Started);
            mBackButtonTween.OnComplete(BackButtonTween_Completed);
            mBackButtonTween.SetAutoKill(false);
            mBackButtonTween.Pause();

            // The button does not switch pages itself; it raises the global back, which ends in
            // PageBackProcess.
            m_BackButton.onClick.AddListener(GlobalBack.OnBack);
        }

        /// <summary>
        /// Changes only the alpha channel and keeps the image's RGB as it is.
        /// </summary>
        private void BackButtonTween_Execute(float value)
        {
            Color c = mBackButtonImage.color;
            c.a = value;
            mBackButtonImage.color = c;
        }

        private void BackButtonTween_Started()
        {
            // When the fade-out starts, the sensor stops taking raycasts at once, so the fading
            // button cannot be pressed.
            if (mBackButtonTween.IsBackwards())
            {
                m_BackButtonSensor.raycastTarget = false;
            }
        }

        private void BackButtonTween_Completed()
        {
            // The sensor takes raycasts again only after a forward fade-in has fully completed,
            // not while it is running.
            if (!mBackButtonTween.IsBackwards())
            {
                m_BackButtonSensor.raycastTarget = true;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the default back handling of a page with a one-shot action. The action is lost
        /// if the page is left before back is pressed, because SwitchPage clears the entry of the
        /// page being left.
        /// </summary>
        public void ReplacePageBackAction(LobbyPage page, Action _backAction)
        {
            mEvent_OnPageBack[(int)page] = _backAction;
        }

        public void SwitchPageByName(string page)
        {
            try
            {
                // Enum.Parse is case-sensitive and throws on an unknown name; the exception is
                // logged and the current page stays as it was.
                SwitchPage((LobbyPage)Enum.Parse(typeof(LobbyPage), page));
            }
            catch(Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 切換大廳的頁面
        /// 客戶端發送command : set i_lobby_page {pageID}
        /// </summary>
        /// <param name="page"></param>
        /// <param name="args"></param>
        public void SwitchPage(LobbyPage page, params object[] args)
        {
            // Switching to the page already shown returns at once, so any args passed are ignored
            // and the page is not shown again.
            if (page == mCurrentPage)
                return;

            // Both fields are updated before the before-switch actions run, because those actions
            // and CheckTeamLeave read the new mCurrentPage and mPreviousPage.
            mPreviousPage = mCurrentPage;
            mCurrentPage = page;

            DoPageActionBeforeSwitch(args);
            CheckTeamLeave(); // 避免 socket 收到離開隊伍封包，直接切換頁面造成的 bug

            // Drops any pending back override of the page being left so it cannot fire the next
            // time that page is shown.
            mEvent_OnPageBack[(int)mPreviousPage] = null;
            m_Pages[(int)mPreviousPage].Hide();
            m_Pages[(int)mCurrentPage].Show(args);
            // Syncs the main menu toggles with the new page, including switches that did not come
            // from a menu toggle.
            m_MainMenuPanel.ForceSetPageToggle(mCurrentPage);

            // Runs after the new page's Show, so top bar, chat and back button changes come after
            // anything that page's Show did.
            DoPageActionAfterSwitch();
            // Runs after Show as well, so a title set by the new page while it is shown is
            // overwritten except on the pages that SetTopTitleText leaves alone.
            SetTopTitleText();

            LobbyEventDispatcher.OnSwitchPage(page);
        }

        private void DoPageActionBeforeSwitch(params object[] args)
        {
            switch (mPreviousPage)
            {
                // if choosie role already exists then no need to hide, otherwise release texture out of memory
                case LobbyPage.SinglePlayChapter:
                    if (mCurrentPage != LobbyPage.SinglePlayRole)
                    {
                        m_Pages[(int)LobbyPage.SinglePlayRole].Hide();
                    }
                    break;
            }

            switch (mCurrentPage)
            {
                case LobbyPage.MultiPlayGame:

                    // The first argument is cast straight to bool, so a MultiPlayGame switch that
                    // passes a non-bool first argument throws; with no arguments, a normal game is
                    // assumed.
                    if (args.Length > 0)
                        IsCustomGame = (bool)args[0];
                    else
                        IsCustomGame = false;

                    break;

                case LobbyPage.GameSelectRole:

                    if (args.Length > 0)
                    {
                        // If the first argument is not a BattleMemberPanelSetting, IsCustomGame
                        // keeps its previous value.
                        BattleMemberPanelSetting setting = args[0] as BattleMemberPanelSetting;
                        if (setting != null) 
                        {
                            IsCustomGame = setting.IsCustomGame;
                        }
                    }

                    break;

                case LobbyPage.Attendance:
                case LobbyPage.MissionList:
                case LobbyPage.Mission:

                    LobbyEventDispatcher.OnMissionPage();
                    
                    break;
            }
        }

        private void DoPageActionAfterSwitch()
        {
            switch (mPreviousPage)
            {
                case LobbyPage.Main:
                    // Leaving Main: jump to alpha 0 and fade the back button in; the preload panel
                    // shown on Main is hidden.
                    mBackButtonTween.Goto(0);
                    mBackButtonTween.PlayForward();
                    m_PreloadBundlePanel.Hide();
                    break;
            }

            switch (mCurrentPage)
            {
                // Each case picks which top-bar parts are visible. For example, the chapter pages
                // show energy and hide money, while the default case shows money and hides energy.
                case LobbyPage.SinglePlayRole:
                case LobbyPage.SinglePlayChapter:
                case LobbyPage.EquipSlot:
                    m_TopInfo.MoneyInfoPanel.Hide();
                    m_TopInfo.EnergyInfoPanel.Show();
                    m_TopInfo.TopInfoBG.enabled = true;
                    m_ChatPanel.Show();
                    break;

                case LobbyPage.Main:
                    m_TopInfo.MoneyInfoPanel.Hide();
                    m_TopInfo.EnergyInfoPanel.Hide();
                    m_TopInfo.TopInfoBG.enabled = false;
                    m_ChatPanel.Show();
                    CheckBonusAvtivity();

                    // Arriving at Main: jump to full alpha and fade out backward, which also turns
                    // the sensor raycast off through BackButtonTween_Started.
                    mBackButtonTween.Goto(mBackButtonTween.Duration());
                    mBackButtonTween.PlayBackwards();
                    m_PreloadBundlePanel.Show();
                    break;

                case LobbyPage.Attendance:
                case LobbyPage.MembersInvite:
                case LobbyPage.Guild:
                case LobbyPage.ChooseGuild:
                    m_TopInfo.MoneyInfoPanel.Hide();
                    m_TopInfo.EnergyInfoPanel.Hide();
                    m_TopInfo.TopInfoBG.enabled = true;
                    m_ChatPanel.Show();
                    break;

                // Only the background is turned on here; the money, energy and chat panels keep
                // whatever state the previous page left.
                case LobbyPage.MultiPlayGame:
                    m_TopInfo.TopInfoBG.enabled = true;
                    break;

                case LobbyPage.CustomizeGameUISettings:
                    m_TopInfo.MoneyInfoPanel.Hide();
                    m_TopInfo.EnergyInfoPanel.Hide();
                    m_TopInfo.TopInfoBG.enabled = false;
                    m_ChatPanel.Hide();
                    break;

                default:
                    m_TopInfo.MoneyInfoPanel.Show();
                    m_TopInfo.EnergyInfoPanel.Hide();

                    m_TopInfo.TopInfoBG.enabled = true;
                    m_ChatPanel.Show();
                    break;
            }
        }

        private void PageBackProcess()
        {
            // A registered override takes priority over the default mapping below and is cleared
            // after it runs, so it fires only once.
            if (mEvent_OnPageBack[(int)mCurrentPage] != null)
            {
                mEvent_OnPageBack[(int)mCurrentPage]();
                mEvent_OnPageBack[(int)mCurrentPage] = null;
            }

            else
                switch (mCurrentPage)
                {
                    case LobbyPage.Mission:
                    case LobbyPage.Members:
                    case LobbyPage.Company:
                    case LobbyPage.Store:
                    case LobbyPage.GameMode:
                    case LobbyPage.Warehouse:
                    case LobbyPage.Iap:
                    case LobbyPage.Guild:
                    case LobbyPage.ChooseGuild:
                        // These top-level menu pages get no direct SwitchPage call; only the menu
                        // toggles are turned off.
                        m_MainMenuPanel.menuToggleGroup.SetAllTogglesOff();
                        break;

                    case LobbyPage.News:
                    case LobbyPage.PreferenceMenu:
                    case LobbyPage.IapDiamondToGold:
                        SwitchPage(LobbyPage.Main);
                        break;

                    case LobbyPage.SinglePlayRole:
                        SwitchPage(LobbyPage.GameMode);
                        break;

                    case LobbyPage.SinglePlayChapter:
                        // From the chapter page, back goes to the page it was opened from, unless
                        // that was the role page; in that case the role page is opened again with
                        // a false argument.
                        if (mPreviousPage != LobbyPage.SinglePlayRole)
                            SwitchPage(mPreviousPage);
                        else
                            SwitchPage(LobbyPage.SinglePlayRole, false);
                        break;

                    case LobbyPage.GameSelectRole:
                        // Passes the stored IsCustomGame back so the multiplayer page is shown
                        // again in the same mode, normal or custom.
                        SwitchPage(LobbyPage.MultiPlayGame, IsCustomGame);
                        break;

                    case LobbyPage.MultiPlayGame:
                        SwitchPage(LobbyPage.GameMode);
                        break;

                    case LobbyPage.GameWeaponSelect:
                    case LobbyPage.GameSkinSelect:
                    case LobbyPage.GameMapSelect:
                    case LobbyPage.MembersInvite:
                        SwitchPage(LobbyPage.GameSelectRole);
                        break;

                    case LobbyPage.WeaponUpgrade:
                    case LobbyPage.EquipSlot:
                        SwitchPage(LobbyPage.Aresnal);
                        break;

                    case LobbyPage.StoreMallItem:
                    case LobbyPage.StoreItemSell:
                        SwitchPage(LobbyPage.Store);
                        break;

                    case LobbyPage.Attendance:
                    case LobbyPage.MissionList:
                        SwitchPage(LobbyPage.Mission);
                        break;

                    case LobbyPage.WarehouseExchangeWeapon:
                    case LobbyPage.WarehouseExchangeSkin:
                        SwitchPage(LobbyPage.Warehouse);
                        break;

                    case LobbyPage.AccountSetting:
                    case LobbyPage.Authentication:
                    case LobbyPage.GameSetting:
                    case LobbyPage.Report:
                    case LobbyPage.PlayerInfo:
                    case LobbyPage.AwardReceipt:
                    case LobbyPage.InviteCode:
                        SwitchPage(LobbyPage.PreferenceMenu);
                        break;

                    case LobbyPage.CustomizeGameUISettings:
                        SwitchPage(LobbyPage.GameSetting);
                        break;

                    case LobbyPage.Aresnal:// 回到成員頁面，讓他停留在武器欄
                    case LobbyPage.MembersSkinSelect:
                    case LobbyPage.MembersWeaponSelect:
                    case LobbyPage.MembersSkillUpgrade:
                        SwitchPage(LobbyPage.Members, true);
                        break;

                    case LobbyPage.CommunityRanking:
                    case LobbyPage.CommunityFriend:
                    case LobbyPage.CommunityMail:
                        SwitchPage(LobbyPage.CommunityMain, true);
                        break;

                    case LobbyPage.Main:
                        // On Main, back asks for confirmation; the app exits only when the confirm
                        // button closes the dialog.
                        string title = Localization.Get("系統訊息/標題/離開遊戲");
                        string message = Localization.Get("系統訊息/離開遊戲");
                        HintPanel.Show(title, message, HintPanel.ButtonType.確認_取消, 40);

                        HintPanel.Event_OnClosed += delegate(HintPanel.ButtonType button)
                        {
                            if (button == HintPanel.ButtonType.確認)
                                Platform.appExit();
                        };
                        break;
                }
        }

        private void CheckTeamLeave()
        {
            // Runs after mCurrentPage already holds the new page. A created team is left when the
            // player moves to any page outside these team-setup pages.
            if (TeamInfo.Instance.IsTeamCreated &&
                mCurrentPage != LobbyPage.GameSelectRole &&
                mCurrentPage != LobbyPage.GameSkinSelect &&
                mCurrentPage != LobbyPage.GameWeaponSelect &&
                mCurrentPage != LobbyPage.GameMapSelect &&
                mCurrentPage != LobbyPage.MembersInvite &&
                mCurrentPage != LobbyPage.MembersWeaponParameterUpgrade)
            {
                // The loading modal blocks the UI for up to 10 seconds while the leave request is
                // pending; on timeout, the handler hides the modal and marks the team as not
                // created.
                var handler = new TeamLeaveTimeoutHandler();
                var timeoutHandler = new UnityEngine.Events.UnityAction(handler.TimeoutHandler);

                LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/取得資料"), 10.0f, timeoutHandler);
                // Sent raw over the socket with no reply handling here; clearing IsTeamCreated
                // here happens only through the timeout handler.
                ClientData.Instance.WriteSocket("team_leave");
            }
        }

        private void CheckBonusAvtivity()
        {
            // Reduces the bonus activity check to a bool that turns the GameMode menu notice on or
            // off.
            bool isBonusActive = (SingletonBase<ActivityBonus>.Instance.ActivityTime() == true) ? true : false;
            LobbyEventDispatcher.SetPageNotice(LobbyPage.GameMode, isBonusActive);
        }

        private void SendLocationToServer()
        {
            CUpdateLocation data = new CUpdateLocation();
            // The location array is ordered longitude first, then latitude.
            data.location = new float[] { Tools.Location.longitude, Tools.Location.latitude };
            string request = "update_location " + JsonTools.ToJson(data);
            // The request string is the command name, a space, then the JSON body, sent in
            // background mode.
            SocketRequestFactory.Create(SocketReqMode.Background, request).Send();
        }

        private void SetPageNotice(LobbyPage page, bool value)
        {
            m_MainMenuPanel.SetPageNotice(page, value);
        }

        #region Static methods

        /// <summary>
        /// Maps ranks 1 to 6 to their sprites; 0, negative and larger ranks all get the "empty"
        /// sprite.
        /// </summary>
        public static Sprite GetWeaponRankSprite(int rank)
        {
            switch (rank)
            {
                case 1:
                    return SpriteSheet.GetSprite("pic_weapon_lv_d");
                case 2:
                    return SpriteSheet.GetSprite("pic_weapon_lv_c");
                case 3:
                    return SpriteSheet.GetSprite("pic_weapon_lv_b");
                case 4:
                    return SpriteSheet.GetSprite("pic_weapon_lv_a");
                case 5:
                    return SpriteSheet.GetSprite("pic_weapon_lv_s");
                case 6:
                    return SpriteSheet.GetSprite("pic_weapon_lv_ss");
                default:
                    return SpriteSheet.GetSprite("empty");
            }
        }

        /// <summary>
        /// For example, rank 3 returns ITEM_LEVEL_COLORS[2]; rank 0 is treated like rank 1, and any
        /// rank above 6 or below 0 falls into the rank 6 color.
        /// </summary>
        public static Color GetRankColor(int rank)
        {
            switch (rank)
            {
                case 0:
                case 1:
                    return ITEM_LEVEL_COLORS[0];
                case 2:
                    return ITEM_LEVEL_COLORS[1];
                case 3:
                    return ITEM_LEVEL_COLORS[2];
                case 4:
                    return ITEM_LEVEL_COLORS[3];
                case 5:
                    return ITEM_LEVEL_COLORS[4];
                case 6:
                default:
                    return ITEM_LEVEL_COLORS[5];
            }
        }

        /// <summary>
        /// Weapons use one grade field and other items another. Unknown ids fall to -1, which gives
        /// the plain background.
        /// </summary>
        public static Sprite GetBGRankSprite(string _itemID)
        {
            Data_Item item = null;

            if (Data.Item.TryGet(_itemID, out item))
            {
                if (item.道具類別 == (int)ItemDataType.Weapon)
                {
                    return GetBGRankSprite(item.品級);
                }
                else
                {
                    return GetBGRankSprite(item.品階類別);
                }
            }

            return GetBGRankSprite(-1);
        }


        /// <summary>
        /// Same grading as GetRankColor: 0 and 1 share a sprite, and -1 or any other rank outside 0
        /// to 6 gives the plain item background.
        /// </summary>
        public static Sprite GetBGRankSprite(int rank)
        {
            switch (rank)
            {
                case 0:
                case 1:
                    return SpriteSheet.GetSprite("pic_item_bg_d");
                case 2:
                    return SpriteSheet.GetSprite("pic_item_bg_c");
                case 3:
                    return SpriteSheet.GetSprite("pic_item_bg_b");
                case 4:
                    return SpriteSheet.GetSprite("pic_item_bg_a");
                case 5:
                    return SpriteSheet.GetSprite("pic_item_bg_s");
                case 6:
                    return SpriteSheet.GetSprite("pic_item_bg_ss");
                default:
                    return SpriteSheet.GetSprite("pic_item_bg");
            }
        }

        /// <summary>
        /// level is weapon level
        /// </summary>
        public static void SetStarSpritesByWeaponLevel(int level, Image[] images)
        {
            // i counts from 1, so the first loop fills min(images.Length, level) stars and the
            // second fills the rest as off. With 5 images and level 3, images 0 to 2 are on and 3
            // to 4 are off; a level of 0 or less turns every star off.
            var i = 1;

            i = 1;

            for (; i <= images.Length && i <= level; i++)
            {
                images[i - 1].sprite = SpriteSheet.GetSprite("pic_star_on");
            }

            for (; i <= images.Length; i++)
            {
                images[i - 1].sprite = SpriteSheet.GetSprite("pic_star_off");
            }
        }

        public static Sprite GetOnlineStatusIcon(bool isOnline)
        {
            if (isOnline)
                return SpriteSheet.GetSprite("pic_online");
            else
                return SpriteSheet.GetSprite("pic_offline");
        }

        public static Sprite GetPlayerRankIcon(int rank)
        {
            // Ranks 1 to 3 get medal icons; 0 or a negative rank also enters this branch and gets
            // the generic ranking icon, while ranks above 3 return null.
            if (rank <= 3)
            {
                string iconName = "icon_ranking";

                if (rank == 1)
                    iconName = "icon_1st";
                else if (rank == 2)
                    iconName = "icon_2nd";
                else if (rank == 3)
                    iconName = "icon_3rd";

                return SpriteSheet.GetSprite(iconName);
            }

            return null;
        }

        public static Sprite GetTagSprite(string _tag)
        {
            // An empty tag returns null silently; a null tag matches no case and falls to the
            // warning branch.
            switch (_tag)
            {
                case Lobby.TAG_NEW:
                    return SpriteSheet.GetSprite("pic_new");
                case Lobby.TAG_HOT:
                    return SpriteSheet.GetSprite("pic_hot");
                case Lobby.TAG_TOP1:
                    return SpriteSheet.GetSprite("pic_1st_2");
                case Lobby.TAG_TOP2:
                    return SpriteSheet.GetSprite("pic_2nd_2");
                case Lobby.TAG_TOP3:
                    return SpriteSheet.GetSprite("pic_3rd_2");
                case Lobby.TAG_OFF_DETAIL:
                    return SpriteSheet.GetSprite("pic_sale_2");
                case Lobby.TAG_OFF:
                    return SpriteSheet.GetSprite("pic_sale_3");
                case Lobby.TAG_LIMITED_TIME:
                    return SpriteSheet.GetSprite("pic_limit_4");
                case Lobby.TAG_LIMITOFF:
                    return SpriteSheet.GetSprite("pic_limit_off");
                case Lobby.TAG_LIMITED_NUM:
                    return SpriteSheet.GetSprite("pic_limit_2");
                case "":
                    return null;
                default:
                    LoggerBase<Raldalor>.WarningFormat("Can't find match tag: {0}", _tag);
                    return null;
            }
        }

        public static Sprite GetElementSprite(WeaponElement _element)
        {
            switch (_element)
            {
                case WeaponElement.Fire:
                    return SpriteSheet.GetSprite("icon_fire");
                case WeaponElement.Water:
                    return SpriteSheet.GetSprite("icon_water");
                case WeaponElement.Lightning:
                    return SpriteSheet.GetSprite("icon_thunder");
                case WeaponElement.Wind:
                    return SpriteSheet.GetSprite("icon_wind");
                case WeaponElement.Light:
                    return SpriteSheet.GetSprite("icon_light");
                case WeaponElement.Dark:
                    return SpriteSheet.GetSprite("icon_dark");
                case WeaponElement.Poison:
                    return SpriteSheet.GetSprite("icon_poison");
                case WeaponElement.ArmorBreak:
                    return SpriteSheet.GetSprite("icon_shield_broken");
                case WeaponElement.Earth:
                    return SpriteSheet.GetSprite("icon_earth");
                // None and any element not listed give no icon (null), so callers must handle a
                // null sprite.
                case WeaponElement.None:
                default:
                    return null;
            }
        }

        /// <summary>
        /// These helpers pair a text color with a background sprite so that the label stays
        /// readable on it: black text on the yellow and tab-on sprites, white on black, gray on
        /// tab-off.
        /// </summary>
        public static void SetYellowButton(Text buttonText, Image buttonBackground)
        {
            buttonText.color = Color.black;
            buttonBackground.sprite = SpriteSheet.GetSprite("btn_big_yellow");
        }

        public static void SetBlackButton(Text buttonText, Image buttonBackground)
        {
            buttonText.color = Color.white;
            buttonBackground.sprite = SpriteSheet.GetSprite("btn_big_black");
        }

        public static void SetTapOnButton(Text buttonText, Image buttonBackground)
        {
            buttonText.color = Color.black;
            buttonBackground.sprite = SpriteSheet.GetSprite("tap_on");
        }

        public static void SetTapOffButton(Text buttonText, Image buttonBackground)
        {
            buttonText.color = GRAY_COLOR;
            buttonBackground.sprite = SpriteSheet.GetSprite("tap_off");
        }

        public static void SetBannerPageOn(Image buttonIcon)
        {
            buttonIcon.sprite = SpriteSheet.GetSprite("btn_banner_page_on");
        }

        public static void SetBannerPageOff(Image buttonIcon)
        {
            buttonIcon.sprite = SpriteSheet.GetSprite("btn_banner_page_off");
        }

        /// <summary>
        /// An unknown currency gives an empty string, not a sprite name.
        /// </summary>
        public static string GetCurrencySpriteName(Currency _type)
        {
            switch (_type)
            {
                case Currency.Diamond:
                    return "pic_coin_GS";
                case Currency.Gold:
                    return "pic_coin";
                case Currency.Cash:
                    return "pic_coin_cash";
                default:
                    return string.Empty;
            }
        }

        public static string GetItemFileName(string _itemID)
        {
            // Three special ids map to fixed file names; any other id uses the icon field of the
            // item table, and an id not found in the table is returned as it is.
            switch (_itemID)
            {
                case "diamond":
                    return "item_001";
                case "gamoney":
                    return "item_002";
                case "stamina":
                    return "item_079";
                default:
                    Data_Item _item = null;
                    if (Data.Item.TryGet(_itemID, out _item))
                    {
                        return _item.ICON圖號;
                    }
                    else
                    {
                        return _itemID;
                    }
            }
        }
        #endregion

        #region login event listener
        private void RegisterLoginEvent()
        {
            // Subscribed in Awake and removed in UnregisterLoginEvent from OnDestroy.
            ClientData.Instance.Socket_ConnectInfo += OnConnectInfo;
            ClientData.Instance.Socket_LoginResult += OnLoginResult;
        }

        private void UnregisterLoginEvent()
        {
            ClientData.Instance.Socket_ConnectInfo -= OnConnectInfo;
            ClientData.Instance.Socket_LoginResult -= OnLoginResult;
            // This unsubscribe matches the subscription made in Startup_co, not one made in
            // RegisterLoginEvent.
            Undead.Event_OnReceiveURIMessage -= Undead_Event_OnReceiveURIMessage;
        }

        private void OnConnectInfo(int ret, string msg)
        {
            // Ignores the return code and message and starts login right away with an argument of
            // 2.
            ClientData.Instance.StartLogin(2);
        }

        private void OnLoginResult(LoginResult result, string[] msg)
        {
            switch (result)
            {
                case LoginResult.Done:
                    // After a successful login, the lobby asks the server for the player's initial
                    // data; every other result is only logged.
                    SocketRequestFactory.Create(SocketReqMode.Background, "get_player_initial_data").Send();
                    break;
                default:
                    DebugHelper.Log(result);
                    break;
            }
        }
        #endregion

        private void InitSignal()
        {
                mSignalWeakImage.gameObject.SetActive(false);
                m_LobbySignal.gameObject.SetActive(true);
        }
        private void CheckProxySignal()
        {
            // Time-throttled check: it runs only when more than mCheckSignalFrequency seconds have
            // passed since the last check.
            if(Time.time - mLastTimeCheckSignal > mCheckSignalFrequency)
            {
                mLastTimeCheckSignal = Time.time;

                // The timestamp is already updated, so a missing network manager delays the next
                // attempt by a full interval.
                if (Ixvirex.Networking.NetworkManager.Instance == null)
                    return;

                float _f = Ixvirex.Networking.NetworkManager.Instance.PingTime;
                NetworkSignal _level = NetworkSignal.None;

                // Ping thresholds: above 0 up to 75 is Strong, up to 125 Normal, up to 200 Weak,
                // and above 200 None. A ping of 0 or less keeps None. For example, 110 gives
                // Normal.
                if(_f > 0)
                    if(_f <= 75)
                    {
                        _level = NetworkSignal.Strong;
                    }
                    else if (_f <= 125)
                    {
                        _level = NetworkSignal.Normal;
                    }
                    else if (_f <= 200)
                    {
                        _level = NetworkSignal.Weak;
                    }
                    else
                    {
                        _level = NetworkSignal.None;
                    }

                SetSignal(_level, _f);
            }
        }

        private void SetSignal(NetworkSignal _level, float _ping)
        {
            // The ping is truncated to an int and capped at 999 for display, so 74.9 shows "74ms"
            // and 1500 shows "999ms".
            int _temp = (int) _ping;
            if (_temp > 999)
            {
                _temp = 999;
            }
            if (_temp < 0)
            {
                m_Ping.text = "-ms";
            }
            else
            {
                m_Ping.text = string.Format("{0}ms", _temp);
            }

            // The ping text is refreshed on every check, but the color and bars change only when
            // the level differs from the last one applied.
            if (_level == mLastTimeSignalLevel)
                return;

            switch (_level)
            {
                case NetworkSignal.None:
                    m_Ping.color = Color.gray;
                    break;
                case NetworkSignal.Weak:
                    m_Ping.color = Color.red;
                    break;
                case NetworkSignal.Normal:
                    m_Ping.color = Color.yellow;
                    break;
                case NetworkSignal.Strong:
                    m_Ping.color = Color.green;
                    break;
            }

            for (int i = 0; i < m_Signals.Count; i++)
            {
                // A bar is active when its index is at most the integer value of the level, so a
                // higher enum value lights more bars.
                m_Signals[i].gameObject.SetActive((i <= (int)_level));

            }

            mLastTimeSignalLevel = _level;
        }

        private IEnumerator Startup_co()
        {
            yield return new WaitForSeconds(1.0f);

            // Handles a URI that arrived before the lobby was ready, and only then subscribes to
            // later ones, so the pending URI is not handled twice through the event.
            string uri = Undead.TakeUri();
            if(!string.IsNullOrEmpty(uri))
            {
                Undead_Event_OnReceiveURIMessage(uri);
            }

            Undead.Event_OnReceiveURIMessage += Undead_Event_OnReceiveURIMessage;
        }

        private void Undead_Event_OnReceiveURIMessage(string _msg)
        {
            URIData uriData = URIHelper.GetDecodedURIData(_msg);
            switch (uriData.ActionType)
            {
                case URIActionType.JoinTeamByInviteCode:
                    DebugHelper.LogWarning("recived team inviting from URI : " + uriData.SourceURI);
                    // An empty invite code skips the request and also leaves the stored URI
                    // uncleared.
                    if (!string.IsNullOrEmpty(uriData.Value))
                    {
                        CJoinTeamByInviteCode _data = new CJoinTeamByInviteCode();
                        var latestRole = PlayerPrefsManager.LatestUsedRole;
                        RoleData latestRoleData = null;
                        //testing latestUsedRole exists in player roleList 
                        if (!(ClientData.Instance.Roles.TryGetValue(latestRole, out latestRoleData)))
                        {
                            ClientData.Instance.Roles.TryGetValue("ace", out latestRoleData);
                            PlayerPrefsManager.LatestUsedRole = "ace";
                        }
                        _data.weapon = latestRoleData.Gun;
                        _data.role = latestRoleData.Name;
                        _data.skin = latestRoleData.Skin;
                        _data.code = uriData.Value;

                        // Two item slots: the first always holds item 80025 with its backpack
                        // count, even when that count is 0; the second holds item 80027 only when
                        // the player has at least one, otherwise it stays null.
                        JfxItem[] _itemData = new JfxItem[2];

                        int _ticketAndCloverCount = ClientData.Instance.GetItemCountInBackpack("80025");
                        int _friendCardCount = ClientData.Instance.GetItemCountInBackpack("80027");

                        _itemData[0] = new JfxItem() { item_id = "80025", item_num = _ticketAndCloverCount };

                        if(_friendCardCount > 0)
                            _itemData[1] = new JfxItem() { item_id = "80027", item_num = _friendCardCount };
                        _data.item = _itemData;
                        string _request = string.Format("join_team_by_invite_code {0}", JsonTools.ToJson(_data));
                        SocketRequestFactory.Create(SocketReqMode.Default, _request).Send();

                        // The stored URI is cleared only after the join request has been sent.
                        Undead.ClearUri();
                    }
                    break;
                default:
                    DebugHelper.LogWarningFormat("無法處理的 uri 操作 : {0}", uriData.SourceURI);
                    break;
            }
        }

        private void SetTopTitleText()
        {
            // The description line is cleared on every switch, including pages whose title is left
            // unchanged.
            m_TopInfo.DescriptionText.text = string.Empty;

            switch (mCurrentPage)
            {
                case LobbyPage.News:
                    // The second argument of Localization.Get is the fallback text used when the
                    // key is missing.
                    m_TopInfo.TitleText.text = Localization.Get("標題/最新消息", "最新消息");
                    break;
                case LobbyPage.Mission:
                    m_TopInfo.TitleText.text = Localization.Get("標題/任務", "任務");
                    break;
                case LobbyPage.Members:
                    m_TopInfo.TitleText.text = Localization.Get("標題/成員", "成員");
                    break;
                case LobbyPage.Store:
                    m_TopInfo.TitleText.text = Localization.Get("標題/商店", "商店");
                    break;
                case LobbyPage.Company:
                    m_TopInfo.TitleText.text = Localization.Get("標題/組織同盟", "組織同盟");
                    break;
                case LobbyPage.PreferenceMenu:
                    m_TopInfo.TitleText.text = Localization.Get("標題/選單", "選單");
                    break;
                case LobbyPage.GameMode:
                    m_TopInfo.TitleText.text = Localization.Get("標題/開戰", "開始遊戲");
                    break;
                case LobbyPage.SinglePlayRole:
                    m_TopInfo.TitleText.text = Localization.Get("標題/單人", "單人闖關");
                    break;
                case LobbyPage.SinglePlayChapter:
                    m_TopInfo.TitleText.text = Localization.Get("標題/章節", "關卡章節");
                    break;
                case LobbyPage.MembersInvite:
                    m_TopInfo.TitleText.text = Localization.Get("介面文字/邀請", "邀請");
                    break;
                case LobbyPage.Aresnal:
                case LobbyPage.WeaponUpgrade:
                case LobbyPage.EquipSlot:
                    m_TopInfo.TitleText.text = Localization.Get("標題/調整武器", "調整武器");
                    break;
                case LobbyPage.Attendance:
                    m_TopInfo.TitleText.text = Localization.Get("標題/累積登入", "累積登入");
                    break;
                case LobbyPage.AccountSetting:
                    m_TopInfo.TitleText.text = Localization.Get("標題/帳號綁定", "帳號綁定");
                    break;
                // MissionList and GameSelectRole keep the current title text, so a title set with
                // SetTitleText during their Show survives the switch.
                case LobbyPage.MissionList:
                    break;
                case LobbyPage.StoreItemSell:
                    m_TopInfo.TitleText.text = Localization.Get("標題/販賣道具", "販賣道具");
                    break;
                case LobbyPage.Authentication:
                    m_TopInfo.TitleText.text = Localization.Get("標題/帳號設定", "帳號設定");
                    break;
                case LobbyPage.GameSetting:
                    m_TopInfo.TitleText.text = Localization.Get("標題/遊戲設定", "遊戲設定");
                    break;
                case LobbyPage.Report:
                    m_TopInfo.TitleText.text = Localization.Get("標題/連絡客服", "連絡客服");
                    break;
                case LobbyPage.PlayerInfo:
                    m_TopInfo.TitleText.text = Localization.Get("標題/個人資訊", "個人資訊");
                    break;
                case LobbyPage.MultiPlayGame:
                    m_TopInfo.TitleText.text = Localization.Get(IsCustomGame ? "標題/多人練習" : "標題/多人連線", "多人連線");
                    break;
                case LobbyPage.GameSelectRole:
                    break;
                case LobbyPage.GameWeaponSelect:
                    m_TopInfo.TitleText.text = Localization.Get("標題/調整武器", "調整武器");
                    break;
                case LobbyPage.GameSkinSelect:
                    m_TopInfo.TitleText.text = Localization.Get("標題/更換外觀", "更換外觀");
                    break;
                case LobbyPage.MembersSkinSelect:
                    m_TopInfo.TitleText.text = Localization.Get("標題/更換外觀", "更換外觀");
                    break;
                case LobbyPage.MembersWeaponSelect:
                    m_TopInfo.TitleText.text = Localization.Get("標題/調整武器", "調整武器");
                    break;
                case LobbyPage.MembersWeaponUpgrade:
                    m_TopInfo.TitleText.text = Localization.Get("標題/武器升級", "武器升級");
                    break;
                case LobbyPage.CommunityFriend:
                    m_TopInfo.TitleText.text = Localization.Get("標題/同盟", "同盟");
                    break;
                case LobbyPage.CommunityMail:
                    m_TopInfo.TitleText.text = Localization.Get("標題/郵箱", "信件");
                    break;
                case LobbyPage.CommunityRanking:
                    m_TopInfo.TitleText.text = Localization.Get("標題/排行榜");
                    break;
                case LobbyPage.MembersWeaponParameterUpgrade:
                    m_TopInfo.TitleText.text = Localization.Get("標題/配件升級", "配件升級");
                    break;
                case LobbyPage.MembersSkillUpgrade:
                    m_TopInfo.TitleText.text = Localization.Get("標題/技術提升", "技術提升");
                    break;
                case LobbyPage.Iap:
                    m_TopInfo.TitleText.text = Localization.Get("標題/儲值", "儲值");
                    break;
                case LobbyPage.IapDiamondToGold:
                    m_TopInfo.TitleText.text = Localization.Get("購買金幣/介面訊息01");
                    break;
                case LobbyPage.AwardReceipt:
                    m_TopInfo.TitleText.text = Localization.Get("標題/獎勵序號", "獎勵序號");
                    break;
                case LobbyPage.Guild:
                case LobbyPage.ChooseGuild:
                    m_TopInfo.TitleText.text = Localization.GetFormat("介面文字/公會標題");
                    break;
                // Any page not listed, Main included, gets an empty title.
                default:
                    m_TopInfo.TitleText.text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Lets pages set a custom title; SwitchPage overwrites it after the page's Show, except on
        /// the pages that SetTopTitleText leaves unchanged.
        /// </summary>
        public void SetTitleText(string _title)
        {
            m_TopInfo.TitleText.text = _title;
        }

        /// <summary>
        /// Handle team leave request timeout condition.
        /// 
        /// Can not show retry because this request has already send out when this object created, if server response this request successfully then
        /// player will leave current team and create new team to become the team leader.
        /// This request is a "fire out and forget" procedure, player just send this request without any acknowledgment ensurance.
        /// So, player does not know if server respond this request or not, but he must wait for server response asynchronously. Server is the only 
        /// one indicator that tell player the request has respond, there's no feedback for TCP connection issue, so -- no retry. :(
        /// </summary>
        private class TeamLeaveTimeoutHandler : Ixvirex.UI.Lobby.ConnectionRetry.EventHandler
        {
            /// <summary>
            /// Left empty: no confirm action applies to a request that cannot be retried.
            /// </summary>
            public void ConfirmHandler() { }

            public void TimeoutHandler()
            {
                // Runs when the 10-second loading modal in CheckTeamLeave expires: it hides the
                // modal and marks the team as not created, so later page switches do not send
                // another leave request.
                LobbyModal.Instance.LoadingModal.Hide();
                TeamInfo.Instance.IsTeamCreated = false;
            }
        }
    }
}
