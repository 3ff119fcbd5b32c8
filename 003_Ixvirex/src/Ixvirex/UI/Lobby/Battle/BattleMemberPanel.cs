/*
 * Drives the lobby screen where a player picks a character for a team or custom battle and then
 * readies up. Awake wires button clicks plus a set of socket and broadcast events from the client
 * data singleton, and OnDestroy removes the same set and clears the shared team info. Show reads
 * either a setting object or positional arguments, rebuilds the character rows through
 * RebuildData, and then retries a game, creates a team, or only refreshes the invite prompt. mData
 * backs the scroller callbacks, and mSelectedData drives UpdateDetail and the ready and team
 * requests. The socket handlers swap the start and cancel buttons and open or close wait panels as
 * server replies arrive.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Members;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby.Battle
{
    [AddComponentMenu("GunsRush/UI/Lobby/Game/BattleMemberPanel")]
    public class BattleMemberPanel : UnityEngine.UI.PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Inspector-bound pair of a button and its caption. Awake sets the captions of both
        /// instances, and UpdateDetail later switches the skin caption depending on whether the
        /// role is owned.
        /// </summary>
        [Serializable]
        public class MemberButton
        {
            public UnityEngine.UI.ButtonEx Button;
            public UnityEngine.UI.Text Text;
        }

        /// <summary>
        /// Widgets that SetTrialTip shows only when the selected role is a trial role. EndDate is
        /// filled from the trial event's end time for that row.
        /// </summary>
        [Serializable]
        public class TrialObject
        {
            public GameObject TrialTip;
            public UnityEngine.UI.Text TrialText;
            public UnityEngine.UI.Text EndDate;
        }
        /// <summary>
        /// Supplies the callback given to the loading modal with its 15 second limit. When it
        /// fires, it hides the loading modal, shows a prompt, and on confirm clears the team and
        /// returns to the multiplayer page.
        /// </summary>
        class BattleTimeoutHandler : ConnectionRetry.EventHandler
        {
            /// <summary>
            /// Left empty; only TimeoutHandler is handed to the loading modal in this document.
            /// </summary>
            public void ConfirmHandler()
            {
            }

            public void TimeoutHandler()
            {
                LobbyModal.Instance.LoadingModal.Hide();

                string a = string.Empty;
                string b = Localization.Get("錯誤代碼/標題/C0019");
                // The arguments are passed positionally as a false flag followed by the empty text
                // and the localized error title.
                LobbyModal.Instance.MembersTeamInvitePanel.Show(new object[] { false, a, b });
                // The lobby singleton is checked at click time rather than at subscription, so a
                // missing lobby skips both clearing the team and switching pages.
                LobbyModal.Instance.MembersTeamInvitePanel.Event_OnClickConfirm += () =>
                {
                    if (Ixvirex.Lobby.Instance != null)
                    {
                        SingletonBase<TeamInfo>.Instance.Clear();
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame);
                    }
                };
            }
        }

        /// <summary>
        /// Last role name and skin sent with player_set. CheckRoleUpdate and BuyRoleUpdate compare
        /// against it so that a command goes out only when either value differs. Both fields start
        /// null, so the first comparison against a role with a name counts as a change.
        /// </summary>
        private struct CachedRoleInfo
        {
            public string RoleName;
            public string Skin;
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private UnityEngine.UI.RawImage m_RoleImage;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private EnhancedScrollerCellView m_MemberCellPrefab;

        [SerializeField]
        private UnityEngine.UI.Button m_StartBattleButton;

        [SerializeField]
        private UnityEngine.UI.Button m_CancelButton;

        [SerializeField]
        private RoleSkill m_RoleSkill;

        [SerializeField]
        private UnityEngine.UI.Text m_BattleButtonText;

        [SerializeField]
        private UnityEngine.UI.Text m_CancelButtonText;

        [SerializeField]
        private MemberRoleParam m_RoleParameter;

        [SerializeField]
        private RoomNotifyPanel m_RoomNotify;

        [SerializeField]
        private RectTransform m_CustomRoomRoot;

        [SerializeField]
        private TrialObject m_TrialObject;

        [SerializeField]
        private MemberButton m_WeaponUpgradeButton;

        [SerializeField]
        private MemberButton m_SkinChangeButton;

        [SerializeField]
        private LobbyTeamRequester m_LobbyTeamRequester;

        /// <summary>
        /// Rows for the scroller, cleared and refilled from the character table on every
        /// RebuildData and sorted in SetCellSeleted. Cells index into it by dataIndex.
        /// </summary>
        private readonly List<MemberCellData> mData = new List<MemberCellData>();

        /// <summary>
        /// Row whose details are shown and whose role is sent when readying or creating a team. It
        /// is set by SetCellSeleted and CellButton_OnClick.
        /// </summary>
        private MemberCellData mSelectedData;
        private TrialEvent mTrialEvent = new TrialEvent();
        /// <summary>
        /// True between Show and Hide. TeamCreateHandle, TeamInfoHandle and TeamShutdown read it to
        /// skip UI work while the panel is hidden.
        /// </summary>
        private bool mIsShow;
        private LobbyPageTweener mShowTweener;
        private IIconLoader mRoleBGLoader;
        /// <summary>
        /// Kept across Show calls, because a setting with GameMode.None leaves the previous mode in
        /// place.
        /// </summary>
        private GameMode mMode;
        /// <summary>
        /// Set only from team create and team join replies, then compared with the team size to
        /// decide whether to show the invite requester. It starts at zero, so before any reply the
        /// requester stays hidden.
        /// </summary>
        private int mPartySize;
        private bool mIsCustomGame;
        private TeamInfo mTeamInfo;
        private CustomGameRoomMain mCustomGameRoom;
        /// <summary>
        /// Refilled in TeamInfoHandle with the roles of members marked ready. Custom games skip it
        /// entirely.
        /// </summary>
        private List<String> RoleChosenList = new List<string>(); //已被隊友選取的人物
        private CachedRoleInfo mCachedRoleInfo = default(CachedRoleInfo);

        /// <summary>
        /// Static, so it survives this panel being destroyed and recreated. It holds the last
        /// clicked character id and is the fallback in SetCellSeleted when nothing is selected yet.
        /// </summary>
        private static string mSesseionCharacterId;

        /// <summary>
        /// Caches the team singleton and subscribes handlers. Each subscription here has a matching
        /// removal in OnDestroy. Adding one without the other leaves the singleton's event holding
        /// a reference to a destroyed panel.
        /// </summary>
        protected override void Awake()
        {

            mTeamInfo = TeamInfo.Instance;

            m_StartBattleButton.onClick.AddListener(StartBattleButton_OnClick);
            m_CancelButton.onClick.AddListener(CancelButton_OnClick);
            m_SkinChangeButton.Button.onClick.AddListener(SkinChangeButton_OnClick);
            m_WeaponUpgradeButton.Button.onClick.AddListener(WeaponUpgradeButton_OnClick);

            ClientData Data = ClientData.Instance;
            Data.Socket_TeamJoin += TeamJoinHandle;
            Data.Socket_TeamInfo += TeamInfoHandle;
            Data.Socket_ReadyStart += ReadyStartHandle;
            Data.Socket_ReadyCancel += ReadyCancelHandle;
            Data.Socket_WaitingStart += WaitingStartHandle;
            Data.Socket_WaitingCancel += WaitingCancelHandle;
            Data.Socket_MemberCancel += MemberCancelHandle;
            Data.Socket_TeamCreate += TeamCreateHandle;
            Data.Socket_KickFromTeam += KickFromTeamHandle;
            Data.Socket_TeamShutdown += TeamShutdown;
            Data.Socket_TeamStart += TeamStartHandle;
            Data.Socket_MatchStart += MatchStartHandle;
            Data.Socket_MatchCancel += MatchCancelHandle;
            Data.Socket_LobbyInvite += LobbyInviteHandle;
            Data.Socket_RoleSkinChange += CheckRoleUpdate;
            Data.Event_OnSkinExchange += BuyRoleUpdate;

            TeamInfo.Event_Broadcast += Event_MemberChanged;

            m_CancelButtonText.text = Localization.Get("介面文字/取消");

            m_SkinChangeButton.Text.text = Localization.Get("標題/更換外觀");
            m_WeaponUpgradeButton.Text.text = Localization.Get("標題/調整武器");

            // Set before any ReloadData call, so the scroller asks this panel for its cells.
            m_EnhancedScroller.Delegate = this;
            // The same loader instance is reused by LoadRoleBGImage for every selection change.
            mRoleBGLoader = new FastestIconLoader(m_RoleImage, this, IconLoadPreAction.ToBlack);

            mCustomGameRoom = CustomGameRoomMain.Create(m_CustomRoomRoot);
            // The tweener is created and initialised here, because Show and Hide call it without
            // checking.
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f);
            mShowTweener.Init();

            // Starts in the not-ready state: start button visible, cancel button hidden.
            CheckBattleButtonStatus(false);
        }

        protected override void Start()
        {
            base.Start();
            // Scrolling stays disabled until Show enables it, and Hide disables it again.
            m_EnhancedScroller.ScrollRect.enabled = false;
            m_RoleParameter.Localize();
        }

        protected override void OnDestroy()
        {
            m_StartBattleButton.onClick.RemoveListener(StartBattleButton_OnClick);
            m_CancelButton.onClick.RemoveListener(CancelButton_OnClick);
            m_SkinChangeButton.Button.onClick.RemoveListener(SkinChangeButton_OnClick);
            m_WeaponUpgradeButton.Button.onClick.RemoveListener(WeaponUpgradeButton_OnClick);

            ClientData Data = ClientData.Instance;

            Data.Socket_TeamJoin -= TeamJoinHandle;
            Data.Socket_TeamInfo -= TeamInfoHandle;
            Data.Socket_ReadyStart -= ReadyStartHandle;
            Data.Socket_ReadyCancel -= ReadyCancelHandle;
            Data.Socket_WaitingStart -= WaitingStartHandle;
            Data.Socket_WaitingCancel -= WaitingCancelHandle;
            Data.Socket_MemberCancel -= MemberCancelHandle;
            Data.Socket_TeamCreate -= TeamCreateHandle;
            Data.Socket_KickFromTeam -= KickFromTeamHandle;
            Data.Socket_TeamShutdown -= TeamShutdown;
            Data.Socket_TeamStart -= TeamStartHandle;
            Data.Socket_MatchStart -= MatchStartHandle;
            Data.Socket_MatchCancel -= MatchCancelHandle;
            Data.Socket_LobbyInvite -= LobbyInviteHandle;
            Data.Socket_RoleSkinChange -= CheckRoleUpdate;
            Data.Event_OnSkinExchange -= BuyRoleUpdate;
            TeamInfo.Event_Broadcast -= Event_MemberChanged;

            // mTeamInfo is the shared singleton, so clearing it here empties team state for every
            // other user of it.
            mTeamInfo.Clear();
        }

        /// <summary>
        /// Accepts three argument shapes: a BattleMemberPanelSetting as the first element,
        /// positional mode, keep-selected and new-team values, or no arguments. The whole body sits
        /// in a try block. A bad cast, such as a non-bool second argument, is logged, and the title
        /// update after it is skipped.
        /// </summary>
        public override void Show(params object[] args)
        {
            mIsShow = true;

            try
            {
                LobbyEventDispatcher.OnCreateRoom();
                m_EnhancedScroller.ScrollRect.enabled = true;
                mShowTweener.Show();

                if (args != null && args.Length > 0)
                {
                    var setting = args[0] as BattleMemberPanelSetting;

                    if (setting != null)
                    {
                        // For example, after a Show in Occupy, a later setting whose mode is None
                        // stays on Occupy.
                        mMode = setting.Mode == GameMode.None ? mMode : setting.Mode;
                        mIsCustomGame = setting.IsCustomGame;

                        // Only a non-custom DoA game hides the custom room. Every other
                        // combination shows it with the current mode and custom flag.
                        if (!mIsCustomGame && mMode == GameMode.DoA)
                        {
                            mCustomGameRoom.Hide();
                        }
                        else
                        {
                            mCustomGameRoom.Show(mMode, mIsCustomGame);
                        }

                        // Rows are rebuilt before any team request, so TeamCreate below finds a
                        // selected role.
                        RebuildData(setting.KeepSelected);

                        // 是否是斷線重連進來的
                        if (setting.IsRetryGame)
                        {
                            var LoadingText = Localization.Get("介面文字/處理中");
                            var CmdStr = "retry_game";
                            // The loading modal gets a 15 second limit, and on timeout
                            // BattleTimeoutHandler takes over.
                            LobbyModal.Instance.LoadingModal.Show(LoadingText, 15f, new UnityAction(new BattleTimeoutHandler().TimeoutHandler));
                            ClientData.Instance.WriteSocket(CmdStr);
                            m_LobbyTeamRequester.Hide();
                        }
                        else if (setting.NeedCreateTeam)
                        {
                            TeamCreate();
                        }
                        else
                        {
                            CheckPartyStatus();
                        }
                    }
                    else
                    {
                        // Positional path. The defaults are to keep the selection and not create a
                        // team, and each missing trailing argument keeps its default. For example,
                        // arguments holding only Occupy keep the selection and only refresh the
                        // invite prompt.
                        var keepSelected = true;
                        var newTeam = false;

                        if (args.Length > 0)
                        {
                            // The outer check already guarantees at least one element, so this
                            // cast always runs. A value that is not a GameMode throws into the
                            // catch.
                            mMode = (GameMode)args[0];
                        }

                        if (args.Length > 1)
                        {
                            keepSelected = (bool)args[1];
                        }

                        if (args.Length > 2)
                        {
                            newTeam = (bool)args[2];
                        }

                        RebuildData(keepSelected);

                        if (newTeam)
                        {
                            TeamCreate();
                        }
                        else
                        {
                            CheckPartyStatus();
                        }
                    }
                }
                else
                {
                    // With no arguments, the current mode and selection are kept and only the
                    // invite prompt is refreshed.
                    RebuildData(true);
                    CheckPartyStatus();
                }

                // The title key ends in the integer mode. For example, a custom game whose mode
                // value is 3 looks up the practice-mode key ending in /3.
                var modeTypeText = mIsCustomGame ? string.Format("練習模式/{0}", (int)mMode) : string.Format("戰鬥模式/{0}", (int)mMode);
                Ixvirex.Lobby.Instance.SetTitleText(Localization.Get(modeTypeText));
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Does not clear team or selection state, so a later Show that keeps the selection
        /// restores the same pick.
        /// </summary>
        public override void Hide()
        {
            mIsShow = false;
            m_RoomNotify.Hide();
            mShowTweener.Hide();
            m_RoleSkill.Hide();
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        /// <summary>
        /// Refreshes the detail area from mSelectedData and returns without doing anything when
        /// nothing is selected.
        /// </summary>
        private void UpdateDetail()
        {
            if (mSelectedData == null)
            {
                return;
            }

            LoadRoleBGImage();

            // Only Assault and Occupy have their own battle caption; every other mode uses the
            // third key.
            switch (mMode)
            {
                case GameMode.Assault:
                    m_BattleButtonText.text = Localization.Get("介面文字/殲滅開戰");
                    break;
                case GameMode.Occupy:
                    m_BattleButtonText.text = Localization.Get("介面文字/佔領開戰");
                    break;
                default:
                    m_BattleButtonText.text = Localization.Get("lobby/刺客/介面訊息03");
                    break;
            }

            // The character table's open flag decides the layout. A closed character hides the
            // skills, the parameters and all three action buttons.
            if (mSelectedData.character.是否開放 == 1)
            {
                m_RoleSkill.Show(mSelectedData.character.Id);
                // The start button needs both an unlocked row and a hidden cancel button. While
                // the player is readied, picking another row does not bring it back.
                m_StartBattleButton.gameObject.SetActive(!mSelectedData.IsLock && !m_CancelButton.gameObject.activeSelf);
                m_WeaponUpgradeButton.Button.gameObject.SetActive(true);
                m_SkinChangeButton.Button.gameObject.SetActive(true);
                m_RoleParameter.Show(mSelectedData.role);

                // Ownership is looked up by the row's role name in the owned-roles dictionary. A
                // role absent from it gets the alternate skin caption.
                bool HaveSkin = ClientData.Instance.Roles.ContainsKey(mSelectedData.RoleName);
                m_SkinChangeButton.Text.text = Localization.Get(HaveSkin ? "標題/更換外觀" : "標題/更換外觀2");
            }
            else
            {
                m_RoleSkill.Hide();
                m_StartBattleButton.gameObject.SetActive(false);
                m_WeaponUpgradeButton.Button.gameObject.SetActive(false);
                m_SkinChangeButton.Button.gameObject.SetActive(false);
                m_RoleParameter.Hide();
            }

            SetTrialTip();
        }

        /// <summary>
        /// Called only from UpdateDetail after its null check, so mSelectedData is non-null here.
        /// </summary>
        private void SetTrialTip()
        {
            if (mSelectedData.role != null && mSelectedData.role.IsTrial)
            {
                m_TrialObject.TrialTip.SetActive(true);
                m_TrialObject.TrialText.text = Localization.Get("介面文字/免費試玩", "免費試玩");
                m_TrialObject.EndDate.text = string.Format(Localization.Get("介面文字/到期", "{0}止"), mTrialEvent.EndTime(mSelectedData));
            }
            else
            {
                m_TrialObject.TrialTip.SetActive(false);
            }
        }

        /// <summary>
        /// Runs on the role-skin socket event and after each cell click. It sends player_set in the
        /// background only if the selected role's name or skin differs from the cached pair. It
        /// also stores the name as the latest used role.
        /// </summary>
        private void CheckRoleUpdate()
        {
            if (mSelectedData == null || mSelectedData.IsLock)
            {
                return;
            }

            // For example, a cached pair of (A, 001) against a selected (A, 002) counts as a
            // change. Selecting the same A with 002 again afterwards sends nothing.
            bool changed = (mSelectedData.role.Name != mCachedRoleInfo.RoleName || mSelectedData.role.Skin != mCachedRoleInfo.Skin);

            // The cache is overwritten whether or not anything changed, before the send decision
            // is acted on.
            mCachedRoleInfo.RoleName = mSelectedData.role.Name;
            mCachedRoleInfo.Skin = mSelectedData.role.Skin;

            if (changed)
            {
                // The double braces are escapes in string.Format, so the command is player_set
                // followed by a JSON object with role and skin fields.
                var command = string.Format("player_set {{\"role\":\"{0}\",\"skin\":\"{1}\"}}", mCachedRoleInfo.RoleName, mCachedRoleInfo.Skin);

                // The request runs in background mode with empty content, and no reply is awaited
                // here.
                SocketRequestFactory.Create(SocketReqMode.Background, command)
                .SetContent(string.Empty).Send();

                PlayerPrefsManager.LatestUsedRole = mCachedRoleInfo.RoleName;
            }
        }

        /// <summary>
        /// Uses the same send-on-change logic as CheckRoleUpdate, triggered by the skin-exchange
        /// event. It acts only while the lobby is on the skin select page.
        /// </summary>
        private void BuyRoleUpdate()
        {
            if (Ixvirex.Lobby.Instance.currentPage != LobbyPage.GameSkinSelect)
            {
                return;
            }

            bool changed = (mSelectedData.role.Name != mCachedRoleInfo.RoleName || mSelectedData.role.Skin != mCachedRoleInfo.Skin);

            mCachedRoleInfo.RoleName = mSelectedData.role.Name;
            mCachedRoleInfo.Skin = mSelectedData.role.Skin;

            if (changed)
            {
                var command = string.Format("player_set {{\"role\":\"{0}\",\"skin\":\"{1}\"}}", mCachedRoleInfo.RoleName, mCachedRoleInfo.Skin);

                SocketRequestFactory.Create(SocketReqMode.Background, command)
                .SetContent(string.Empty).Send();

                PlayerPrefsManager.LatestUsedRole = mCachedRoleInfo.RoleName;
            }
        }

        /// <summary>
        /// The requester is shown only to a host whose team is below the party size. For example, a
        /// host with team size 2 and party size 4 sees it, at 4 it is hidden, and a non-host never
        /// sees it.
        /// </summary>
        private void CheckPartyStatus()
        {
            if (mTeamInfo == null || !mTeamInfo.IsHost)
            {
                m_LobbyTeamRequester.Hide();
            }
            else
            {
                if (mTeamInfo.TeamSize < mPartySize)
                {
                    m_LobbyTeamRequester.Show();
                }
                else
                {
                    m_LobbyTeamRequester.Hide();
                }
            }
        }

        /// <summary>
        /// Builds one row per non-trial character in the table. Roles are looked up by character
        /// name among owned roles, then among trial roles under a free_ prefix, and finally a mock
        /// role is generated. A row is locked when the character is closed or not owned. A found
        /// trial role unlocks it, even when the table marks the character closed.
        /// </summary>
        private void RebuildData(bool keepsSelected)
        {
            mData.Clear();

            var Roles = Data.Character.rawData;
            var MyRoles = ClientData.Instance.Roles;
            var trialRoles = ClientData.Instance.TrialRoles;

            foreach (KeyValuePair<string, Data_Character> Role in Roles)
            {
                if (Role.Value.IsTrialRole()) continue;

                MemberCellData data = new MemberCellData();
                data.IsSkinUpdated = false;
                data.IsWeaponUpdated = false;
                data.character = Role.Value;
                data.RoleName = data.character.名稱;
                MyRoles.TryGetValue(Role.Value.名稱, out data.role);

                data.IsLock = data.character.是否開放 != 1 || data.role == null;

                if (data.role == null)
                {
                    // For a character named X that the player does not own, the trial lookup key
                    // is free_X.
                    trialRoles.TryGetValue("free_" + data.RoleName, out data.role);

                    if (data.role == null)
                    {
                        data.role = RoleData.GenerateMockRole(data.character);
                    }
                    else
                    {
                        data.IsLock = false;
                    }
                }

                // The row is dropped only if the mock generator returns null. Otherwise its
                // RoleName is replaced by the role's own name, and later ownership, teammate and
                // background lookups use that value.
                if (data.role != null)
                {
                    data.RoleName = data.role.Name;
                    mData.Add(data);
                }
            }

            // The order matters. Selection is fixed first, the chosen flags come next, the
            // scroller reload reads the selected flag to pick its scroll target, and the detail
            // view reads mSelectedData.
            SetCellSeleted(keepsSelected);
            SetCellChosen();                    //設定cell是否已被隊友選中
            ReloadScroller();
            UpdateDetail();
        }

        /// <summary>
        /// Only sets flags to true from the cached teammate list; TeamInfoHandle is where flags are
        /// also cleared.
        /// </summary>
        private void SetCellChosen()
        {
            if (mIsCustomGame || RoleChosenList == null) return;

            for (int i = 0; i < mData.Count; i++)
            {
                if (RoleChosenList.Contains(mData[i].RoleName))
                {
                    mData[i].IsChosen = true;
                }
            }
        }

        /// <summary>
        /// Sorts the rows and picks one. With keepselected, it first matches the previous
        /// selection's id, or the static session id when nothing was selected; a match found this
        /// way is kept even if it is locked. Failing that, it tries the latest used role from
        /// preferences, then the first row. If that pick is locked, the first unlocked row replaces
        /// it. If none is unlocked, mSelectedData stays on the locked row with selected cleared.
        /// </summary>
        private void SetCellSeleted(bool keepselected)
        {
            // An empty list returns before the reset, so mSelectedData keeps whatever it referred
            // to.
            if (mData.Count <= 0)
            {
                return;
            }

            mData.Sort(MemberCellData.Sort);
            // The id is read before mSelectedData is cleared. Rows are new objects after each
            // rebuild, so only the id carries the selection across.
            var currentId = mSelectedData == null ? mSesseionCharacterId : mSelectedData.character.Id;
            mSelectedData = null;

            if (keepselected)
            {
                for (int i = 0; i < mData.Count; i++)
                {
                    if (string.Equals(currentId, mData[i].character.Id))
                    {
                        mSelectedData = mData[i];
                        mSelectedData.selected = true;
                        break;
                    }
                }
            }

            if (mSelectedData == null)
            {
                var latestUsedRole = PlayerPrefsManager.LatestUsedRole;

                for (int i = 0, cnt = mData.Count; i < cnt; ++i)
                {
                    var _data = mData[i];

                    // Compared against the character table name, not the row's RoleName.
                    if (latestUsedRole == _data.character.名稱)
                    {
                        mSelectedData = _data;
                        mSelectedData.selected = true;
                        break;
                    }
                }

                if (mSelectedData == null)
                {
                    mSelectedData = mData[0];
                    mSelectedData.selected = true;
                }

                if (mSelectedData.IsLock)
                {
                    mSelectedData.selected = false;

                    for (int i = 0; i < mData.Count; i++)
                    {
                        if (!mData[i].IsLock)
                        {
                            mSelectedData = mData[i];
                            mSelectedData.selected = true;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Jumps to the selected row only when the rows do not all fit. At 288 per cell, 5 rows
        /// need 1440, so a 1200 scroll area triggers the jump and a 1500 one does not. Holding any
        /// trial role forces the target back to index 0.
        /// </summary>
        private void ReloadScroller()
        {
            int targetIndex = 0;

            for (int i = 0; i < mData.Count; i++)
            {
                var data = mData[i];

                if (data.selected)
                {
                    targetIndex = i;
                    break;
                }
            }

            if (ClientData.Instance.TrialRoles.Count > 0)
            {
                targetIndex = 0;
            }

            m_EnhancedScroller.ReloadData();
            // Index 0 stands for every row, because GetCellViewSize returns the same size
            // regardless of index.
            float cellViewSize = GetCellViewSize(m_EnhancedScroller, 0);
            float requireScrollViewSize = cellViewSize * mData.Count;

            if (requireScrollViewSize > m_EnhancedScroller.ScrollRectSize)
            {
                m_EnhancedScroller.JumpToDataIndex(targetIndex, 0, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime, null);
            }
        }

        /// <summary>
        /// Start and cancel are shown exclusively of each other. Passing true means the player has
        /// readied and may cancel.
        /// </summary>
        private void CheckBattleButtonStatus(bool _isReady)
        {
            m_StartBattleButton.gameObject.SetActive(!_isReady);
            m_CancelButton.gameObject.SetActive(_isReady);
        }

        /// <summary>
        /// The skin comes from the owned role, and 001 is used when the role is not owned. A closed
        /// character loads the default image as both primary and fallback.
        /// </summary>
        private void LoadRoleBGImage()
        {
            RoleData _roleData;
            ClientData.Instance.Roles.TryGetValue(mSelectedData.RoleName, out _roleData);

            var roleHeadIcon = AssetManUtility.GetRoleHeadIconBigPath(mSelectedData.RoleName, _roleData == null ? "001" : _roleData.Skin);
            var defaultIcon = AssetManUtility.GetRoleHeadIconBigPath("default", "000");

            if (mSelectedData.character.是否開放 == 1)
            {
                mRoleBGLoader.Load(roleHeadIcon, defaultIcon);
            }
            else
            {
                mRoleBGLoader.Load(defaultIcon, defaultIcon);
            }
        }

        #region Scroller

        /// <summary>
        /// Row count for the scroller is just the size of mData, so it must be reloaded after every
        /// rebuild.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Fixed cell size in scroller units; ReloadScroller relies on it being the same for
            // every row.
            return 288;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Pooled views are reused, so each one is refreshed with its row and this panel every
            // time it is requested.
            var cellView = scroller.GetCellView(m_MemberCellPrefab) as MemberCell;
            cellView.UpdateData(mData[dataIndex], this);
            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var newInfo = UnityEngine.Object.Instantiate(m_MemberCellPrefab).GetComponent<MemberCell>();
            // The click subscription is made once per instantiated view, so recycled views do not
            // add duplicate handlers.
            newInfo.CellClicked += CellButton_OnClick;

            return newInfo;
        }

        #endregion

        #region Button OnClick

        /// <summary>
        /// Opens the skin page for the selected role and does nothing when there is no selection or
        /// role.
        /// </summary>
        private void SkinChangeButton_OnClick()
        {
            if (mSelectedData != null && mSelectedData.role != null)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameSkinSelect, mSelectedData.role, false, true);
            }
        }

        private void WeaponUpgradeButton_OnClick()
        {
            if (mSelectedData != null && mSelectedData.role != null)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameWeaponSelect, mSelectedData.role, false, true);
            }
        }
        /// <summary>
        /// Stores the clicked id in the static session field even when the clicked row is already
        /// current, then returns early for that case. Otherwise it swaps the selected flags,
        /// refreshes the detail view, and sends player_set if the role or skin changed. Active
        /// cells are refreshed last so the highlight moves.
        /// </summary>
        private void CellButton_OnClick(MemberCellData data)
        {
            if (data != null && data.character != null)
            {
                mSesseionCharacterId = data.character.Id;
            }

            if (data == mSelectedData)
            {
                return;
            }

            // When data is null, only the old flag is cleared and mSelectedData becomes null.
            // UpdateDetail and CheckRoleUpdate then return early.
            if (data != null)
                data.selected = true;

            if (mSelectedData != null)
                mSelectedData.selected = false;

            mSelectedData = data;
            UpdateDetail();
            CheckRoleUpdate();
            m_EnhancedScroller.RefreshActiveCellViews();
        }


        /// <summary>
        /// Stores the selected role as the battle role, then sends ready_start with weapon, role,
        /// skin and a two-slot item array. It shows the loading modal with the same 15 second
        /// timeout. The server's answer arrives through ReadyStartHandle.
        /// </summary>
        private void StartBattleButton_OnClick()
        {
            if (mSelectedData == null)
            {
                return;
            }

            ClientData.Instance.battleRole = mSelectedData.role;

            var readyStart = new CReadyStart();
            readyStart.weapon = mSelectedData.role.Gun;
            readyStart.role = mSelectedData.role.RealName;
            readyStart.skin = mSelectedData.role.Skin;
            var items = new JfxItem[2];

            var energy = ClientData.Instance.GetItemCountInBackpack("80025", null);
            var energyS = ClientData.Instance.GetItemCountInBackpack("80027", null);

            // Slot 0 always carries the count of the first item id, even when it is zero. Slot 1
            // is filled only when the second count is above zero and stays null otherwise.
            items[0] = new JfxItem { item_id = "80025", item_num = energy };

            if (energyS > 0)
            {
                items[1] = new JfxItem { item_id = "80027", item_num = energyS };
            }
            readyStart.item = items;

            var cmdString = "ready_start " + JsonTools.ToJson(readyStart);
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"), 15f, new UnityAction(new BattleTimeoutHandler().TimeoutHandler));
            ClientData.Instance.WriteSocket(cmdString);
        }

        /// <summary>
        /// Sends ready_cancel with the localized processing text as its content. The buttons change
        /// only when ReadyCancelHandle receives the reply.
        /// </summary>
        private void CancelButton_OnClick()
        {
            const string cmd = "ready_cancel";
            var loadingTip = Localization.Get("介面文字/處理中");
            SocketRequestFactory.Create(SocketReqMode.Default, cmd)
            .SetContent(loadingTip)
            .Send();
        }

        #endregion

        /// <summary>
        /// Does nothing without a selection or when a team already exists. Otherwise it fills a
        /// team_create request with 2 teams of size 4. The region is 0 for custom games and 1
        /// otherwise.
        /// </summary>
        private void TeamCreate()
        {
            if (mSelectedData == null || mTeamInfo.IsTeamCreated)
            {
                return;
            }

            m_LobbyTeamRequester.Hide();
            CheckBattleButtonStatus(false);

            var _teamCreate = new CTeamCreate();
            _teamCreate.mode = (int)mMode;
            _teamCreate.weapon = mSelectedData.role.Gun;
            _teamCreate.role = mSelectedData.role.RealName;
            _teamCreate.skin = mSelectedData.role.Skin;
            _teamCreate.friend = string.Empty;
            _teamCreate.nteam = 2;
            _teamCreate.team_size = 4;
            _teamCreate.region = mIsCustomGame ? 0 : 1;

            if (mIsCustomGame)
            {
                var availableMaps = Param.Data.AvailableMaps;
                List<string> mapList = null;

                // In a custom game, the first available map for the mode is used. A mode missing
                // from the table leaves the map unset, and an empty list gives null.
                if (availableMaps.TryGetValue(mMode, out mapList))
                {
                    _teamCreate.map = mapList.Count > 0 ? mapList[0] : null;
                }
            }

            // Stored overrides replace mode, map and team number. Region is overridden only
            // outside custom games, where an empty stored value falls back to 1. For example, a
            // stored region of 3 sends 3 in a normal game, while a custom game keeps 0.
            if (PlayerPrefsManager.CustomBattleEnable.Value)
            {
                _teamCreate.mode = Tools.ToInt32(PlayerPrefsManager.CustomBattleMode.Value);
                _teamCreate.map = PlayerPrefsManager.CustomBattleMap.Value;
                _teamCreate.teamNO = Tools.ToInt32(PlayerPrefsManager.CustomBattleTeamNO.Value);
                _teamCreate.region = mIsCustomGame ? _teamCreate.region : string.IsNullOrEmpty(PlayerPrefsManager.CustomBattleRegion.Value) ? 1 : Tools.ToInt32(PlayerPrefsManager.CustomBattleRegion.Value);
                DebugHelper.LogWarningFormat("使用自訂戰鬥: mode[{0}], map[{1}], teamNO[{2}], region[{3}]", _teamCreate.mode, _teamCreate.map, _teamCreate.teamNO, _teamCreate.region);
            }

            // Built the same way as in StartBattleButton_OnClick: slot 0 always set, slot 1 only
            // for a positive second count.
            var items = new JfxItem[2];

            var energy = ClientData.Instance.GetItemCountInBackpack("80025", null);
            var energyS = ClientData.Instance.GetItemCountInBackpack("80027", null);
            items[0] = new JfxItem { item_id = "80025", item_num = energy };

            if (energyS > 0)
            {
                items[1] = new JfxItem { item_id = "80027", item_num = energyS };
            }
            _teamCreate.item = items;

            var cmdString = "team_create " + JsonTools.ToJson(_teamCreate);

            SocketRequestFactory.Create(SocketReqMode.Default, cmdString).Send();
        }

        /// <summary>
        /// The party size is saved even while hidden, but the room and button updates run only
        /// while the panel is shown.
        /// </summary>
        private void TeamCreateHandle(STeamCreate _data)
        {
            mPartySize = _data.party_size;

            if (mIsShow)
            {
                mCustomGameRoom.ChangePartySize((GameMode)_data.mode, _data.party_size);
                CheckBattleButtonStatus(false);
                CheckPartyStatus();
            }
        }

        /// <summary>
        /// On success, the follow-up panel depends on the mode. Team modes open the ready panel
        /// only for teams larger than one. DoA opens it in custom games and the match-wait panel
        /// otherwise, and Escort goes straight to match-wait. The buttons switch to the readied
        /// state for every successful reply, including modes that only log.
        /// </summary>
        private void ReadyStartHandle(SReadyStart _data)
        {
            if (!LobbyModal.IsExists)
            {
                return;
            }

            if (_data.IsSucceed)
            {
                switch (mMode)
                {
                    case GameMode.Assault:
                    case GameMode.Occupy:
                    case GameMode.DeathMatch:
                        if (mTeamInfo.TeamSize > 1)
                        {
                            ShowReadyPanel(0);
                        }
                        break;
                    case GameMode.DoA:
                        if (mIsCustomGame)
                        {
                            ShowReadyPanel(0);
                        }
                        else
                        {
                            LobbyModal.Instance.MatchWaitPanel.Show(1);
                        }
                        break;
                    case GameMode.Escort:
                        LobbyModal.Instance.MatchWaitPanel.Show(1);
                        break;
                    default:
                        DebugHelper.LogError("ready_start尚未處理的遊戲模式: " + mMode);
                        break;
                }
                CheckBattleButtonStatus(true);
            }
            else
            {
                // On failure, the first two codes leave the panel unchanged and E0283 puts the
                // hero name into the room notice. Any other code returns to the multiplayer page.
                switch (_data.err)
                {
                    case "E0268":  //體力不足導致無法開戰
                    case "E0269":  //體力S不足導致無法開戰
                        break;
                    case "E0283":  //已被選中
                        m_RoomNotify.Show(_data.name + " " + Localization.Get("介面文字/英雄已被選擇"));
                        break;
                    default:
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, mIsCustomGame);
                        break;
                }
            }
        }

        /// <summary>
        /// The result flag is not read; every reply resets the panel to the not-ready state.
        /// </summary>
        private void ReadyCancelHandle(bool _result)
        {
            LobbyModal.Instance.LoadingModal.Hide();
            LobbyModal.Instance.MembersWaitReadyPanel.Hide();
            CheckBattleButtonStatus(false);
        }

        /// <summary>
        /// Team modes open the wait panel, whose cancel sends waiting_cancel. A custom DoA game
        /// uses the ready panel, whose cancel sends ready_cancel. Escort is not listed and reaches
        /// the error log.
        /// </summary>
        private void WaitingStartHandle(float _waitTime)
        {
            if (!LobbyModal.IsExists)
            {
                return;
            }

            switch (mMode)
            {
                case GameMode.Assault:
                case GameMode.Occupy:
                case GameMode.DeathMatch:
                    ShowWaitPanel(_waitTime);
                    break;
                case GameMode.DoA:
                    if (mIsCustomGame)
                    {
                        ShowReadyPanel(_waitTime);
                    }
                    else
                    {
                        LobbyModal.Instance.MatchWaitPanel.Show(1);
                    }
                    break;
                default:
                    DebugHelper.LogError("waiting_start尚未處理的遊戲模式: " + mMode);
                    break;
            }
        }

        private void WaitingCancelHandle(bool _result)
        {
            LobbyModal.Instance.MembersWaitReadyPanel.Hide();
            CheckBattleButtonStatus(false);
        }

        /// <summary>
        /// Failed joins are ignored. Unlike TeamCreateHandle, this updates the room even while the
        /// panel is hidden.
        /// </summary>
        private void TeamJoinHandle(STeamJoin _teamJoin)
        {
            if (!_teamJoin.IsSucceed)
            {
                return;
            }

            mPartySize = _teamJoin.party_size;
            mCustomGameRoom.ChangePartySize((GameMode)_teamJoin.mode, _teamJoin.party_size);
        }

        /// <summary>
        /// Passes the member array, or null when the message is null, to the shared team info
        /// first, so CheckPartyStatus sees the new size. In non-custom games it then rebuilds the
        /// teammate list from members whose ready value equals Ready and sets or clears each row's
        /// chosen flag.
        /// </summary>
        private void TeamInfoHandle(STeamInfo _teamInfo)
        {
            var members = _teamInfo != null ? _teamInfo.members : null;

            mTeamInfo.TeamInfoHandle(members);

            if (mIsShow)
            {
                CheckPartyStatus();
            }

            if (mIsCustomGame || members == null)
            {
                return;
            }

            RoleChosenList.Clear();

            for (int i = 0; i < members.Length; i++)
            {
                if (members[i].ready == (int)ReadyMode.Ready)
                {
                    RoleChosenList.Add(members[i].role);
                }
            }

            for (int i = 0; i < mData.Count; i++)
            {
                mData[i].IsChosen = RoleChosenList.Contains(mData[i].RoleName) ? true : false;
            }

            m_EnhancedScroller.RefreshActiveCellViews();
        }

        /// <summary>
        /// Shows the kick error, closes both modals, and returns to the multiplayer page whether or
        /// not the panel is shown.
        /// </summary>
        private void KickFromTeamHandle()
        {
            ErrorHandler.ShowError("C0023", new object[] { Localization.Get("介面文字/組隊競技") });
            LobbyModal.Instance.MembersWaitReadyPanel.Hide();
            LobbyModal.Instance.PlayerOperationModal.Hide();
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, mIsCustomGame);
        }

        /// <summary>
        /// Leaves for the main page only while the panel is shown; a hidden panel ignores the
        /// shutdown.
        /// </summary>
        private void TeamShutdown()
        {
            if (mIsShow)
            {
                LobbyModal.Instance.MembersWaitReadyPanel.Hide();
                LobbyModal.Instance.PlayerOperationModal.Hide();
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            }
        }

        /// <summary>
        /// On success, team modes close the ready panel and open match-wait sized to the team, and
        /// DoA opens it for one. On failure, the ready panel closes and the buttons reset.
        /// </summary>
        private void TeamStartHandle(STeamStart _data)
        {
            if (!LobbyModal.IsExists)
            {
                return;
            }

            if (_data.IsSucceed)
            {
                switch ((GameMode)_data.mode)
                {
                    case GameMode.Assault:
                    case GameMode.Occupy:
                    case GameMode.DeathMatch:
                        GoogleAnalyticsHelper.LogElo(_data.elo);
                        LobbyModal.Instance.MembersWaitReadyPanel.Hide();
                        LobbyModal.Instance.MatchWaitPanel.Show(mTeamInfo.TeamSize);
                        break;
                    case GameMode.DoA:
                        LobbyModal.Instance.MatchWaitPanel.Show(1);
                        break;
                    default:
                        LoggerBase<Fred>.LogFormat("team_start 成功 : mode[{0}] team_id[{1}] region[{2}]", _data.mode, _data.team_id, _data.region);
                        break;
                }
            }
            else
            {
                LobbyModal.Instance.MembersWaitReadyPanel.Hide();
                CheckBattleButtonStatus(false);
            }
        }

        /// <summary>
        /// Only a failed match start is handled here, by returning to the multiplayer page.
        /// </summary>
        private void MatchStartHandle(SMatchStart _data)
        {
            if (!_data.IsSucceed)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, mIsCustomGame);
            }
        }

        private void MatchCancelHandle()
        {
            CheckBattleButtonStatus(false);
        }

        /// <summary>
        /// After any member cancels, this player is returned to not-ready and the ready panel is
        /// reopened with a zero wait time.
        /// </summary>
        private void MemberCancelHandle(SMemberCancel _data)
        {
            CheckBattleButtonStatus(false);
            ShowReadyPanel(0);
        }

        /// <summary>
        /// Team broadcast messages are shown as-is in the room notice.
        /// </summary>
        private void Event_MemberChanged(string _msg)
        {
            m_RoomNotify.Show(_msg);
        }

        /// <summary>
        /// The cancel action sends ready_cancel in background mode with no loading text.
        /// ShowWaitPanel differs only in sending waiting_cancel.
        /// </summary>
        private void ShowReadyPanel(float _waitTime)
        {
            Action _cancelAction = () =>
            {
                var cmdString = "ready_cancel";
                SocketRequestFactory.Create(SocketReqMode.Background, cmdString).Send();
            };

            LobbyModal.Instance.MembersWaitReadyPanel.Show(_waitTime, _cancelAction);
        }

        private void ShowWaitPanel(float _waitTime)
        {
            Action _cancelAction = () =>
            {
                var cmdString = "waiting_cancel";
                SocketRequestFactory.Create(SocketReqMode.Background, cmdString).Send();
            };

            LobbyModal.Instance.MembersWaitReadyPanel.Show(_waitTime, _cancelAction);
        }

        /// <summary>
        /// A false result closes both modals and returns to the multiplayer page; a true result
        /// changes nothing here.
        /// </summary>
        private void LobbyInviteHandle(bool _result)
        {
            if (_result == false)
            {
                LobbyModal.Instance.MembersWaitReadyPanel.Hide();
                LobbyModal.Instance.PlayerOperationModal.Hide();
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, mIsCustomGame);
            }
        }
    }

}
