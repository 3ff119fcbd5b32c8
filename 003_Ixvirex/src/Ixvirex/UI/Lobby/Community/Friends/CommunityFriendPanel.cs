/*
 * Drives a lobby panel with five tabs (friends, recommended nearby players, incoming invites,
 * weapon-material support and Facebook invites), each backed by a serializable page unit held in
 * one list. Awake builds the show/hide tweener. Start initialises every page, which leaves it
 * hidden, and wires each tab toggle to one handler that shows the chosen page and hides the rest.
 * Show subscribes the panel to ClientData socket events that refresh the notification badges, then
 * picks a tab from its arguments. Hide and OnDestroy undo those subscriptions. Each page unit
 * subscribes to its own ClientData events only while shown, throttles server list requests and
 * redraws an EnhancedScroller or sub-panel from cached data when a request is skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial;
using Ixvirex.UI.Lobby.Community.Facebook;

namespace Ixvirex.UI.Lobby.Community.Friends
{
    /// <summary>
    /// Tab panel; the page units below read and write shared ClientData state and return to this
    /// panel through Lobby.SwitchPage with a CellType value.
    /// </summary>
    public class CommunityFriendPanel : PanelEx
    {
        /// <summary>
        /// Numeric tab identifiers: Show reads one from its arguments, and each page's mDataType
        /// passes one to its cells and back to Show; 0 or values above 5 match no tab.
        /// </summary>
        public enum CellType
        {
            Friend = 1,
            RecommandFriend = 2,
            Invite = 3,
            WeaponMaterial = 4,
            FbInvite = 5,
        }

        /// <summary>
        /// Inspector-assigned tab toggles, one per page; GetPageByToggle and GetToggleByType map
        /// each of them to a page or a CellType.
        /// </summary>
        [Serializable]
        private class Toggles
        {
            public ToggleEx Friend;
            public ToggleEx Recommand;
            public ToggleEx Invite;
            public ToggleEx WeaponMaterial;
            public ToggleEx FBInvite;
        }

        [Serializable]
        private class Texts
        {
            public Text Friend;
            public Text Recommand;
            public Text Invite;
            public Text WeaponMaterial;
            public Text FBInvite;
        }

        /// <summary>
        /// Badge for a tab: a root object that is shown only for a positive count, plus the text
        /// that holds that count.
        /// </summary>
        [Serializable]
        private class NotifyUnit
        {
            public GameObject Root;
            public Text Count;

            /// <summary>
            /// A count of 3 activates the root and shows "3"; 0 or a negative count hides the root
            /// and clears the text, so a stale number never stays behind.
            /// </summary>
            public void Update(int _count)
            {
                var active = _count > 0;
                Root.SetActive(active);
                Count.text = active ? _count.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Badges exist only for the invite, Facebook and weapon-material tabs; the friend and
        /// recommend tabs have none.
        /// </summary>
        [Serializable]
        private class NotifyUnits
        {
            public NotifyUnit Invite;
            public NotifyUnit Fb;
            public NotifyUnit WeaponMaterial;
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        private ToggleExGroup m_ToggleGroup = null;

        [SerializeField]
        private Toggles m_Toggles = null;

        [SerializeField]
        private Texts m_Texts = null;

        [SerializeField]
        private NotifyUnits m_Notifies = null;

        [SerializeField]
        private WeaponMaterialPageUnit m_WeaponMaterialPage = null;

        [SerializeField]
        private FbPageUnit m_FbPage = null;

        [SerializeField]
        private FriendListPageUnit m_FriendPage = null;

        [SerializeField]
        private InviteListPageUnit m_InviteListPage = null;

        [SerializeField]
        private NearFriendPageUnit m_NearFriendPage = null;

        /// <summary>
        /// Created in Awake and used by Show and Hide, so Show or Hide must not run before Awake.
        /// </summary>
        private LobbyPageTweener mShowTween = null;

        /// <summary>
        /// Filled in Start in a fixed order; MenuToggle_OnValueChanged and Hide walk this list, so
        /// a page left out of it is never shown or hidden by the tabs.
        /// </summary>
        private SmallList<PageUnitBase> mPages = new SmallList<PageUnitBase>();

        protected override void Awake()
        {
            base.Awake();
            // The Facebook tab is shown only when the server toggle named fbinvite is on, passing
            // true as the second argument of IsToggle.
            this.m_Toggles.FBInvite.gameObject.SetActive(ClientData.Instance.IsToggle(ServerToggleType.fbinvite.ToString(), true));

            this.mShowTween = LobbyPageTweener.CreateClassPanelTweener(this.m_Canvas, this.m_CanvasGroup, 0.4f)
                .Init();
        }

        /// <summary>
        /// Pages are initialised here rather than in Awake, after base.Start; each Init call also
        /// hides its page, so the panel starts with no page visible until a toggle turns on.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Clearing first keeps the list from holding duplicates if Start ever runs again.
            this.mPages.Clear();
            this.mPages.Add(this.m_FbPage.Init(this));
            this.mPages.Add(this.m_FriendPage.Init(this));
            this.mPages.Add(this.m_InviteListPage.Init(this));
            this.mPages.Add(this.m_WeaponMaterialPage.Init(this));
            this.mPages.Add(this.m_NearFriendPage.Init(this));
            // All five toggles share one handler, which tells them apart by the toggle instance it
            // receives.
            this.m_Toggles.Friend.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            this.m_Toggles.Recommand.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            this.m_Toggles.Invite.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            this.m_Toggles.WeaponMaterial.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            this.m_Toggles.FBInvite.onValueChanged.AddListener(this.MenuToggle_OnValueChanged);
            this.m_Texts.Friend.text = Localization.Get("介面文字/同盟");
            this.m_Texts.Recommand.text = Localization.Get("介面文字/建議同盟");
            this.m_Texts.Invite.text = Localization.Get("介面文字/邀請");
            this.m_Texts.WeaponMaterial.text = Localization.Get("好友求碎片/訊息1", "支援同盟");
            this.m_Texts.FBInvite.text = Localization.Get("介面文字/FB邀請");
        }

        /// <summary>
        /// Tab listeners are removed and the panel-level socket subscriptions dropped, so nothing
        /// calls into a destroyed panel; Destroy is called here on the friend, invite and
        /// near-friend pages.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.m_Toggles.Friend.onValueChanged.RemoveAllListeners();
            this.m_Toggles.Recommand.onValueChanged.RemoveAllListeners();
            this.m_Toggles.Invite.onValueChanged.RemoveAllListeners();
            this.m_Toggles.WeaponMaterial.onValueChanged.RemoveAllListeners();
            this.m_Toggles.FBInvite.onValueChanged.RemoveAllListeners();
            this.m_FriendPage.Destroy();
            this.m_InviteListPage.Destroy();
            this.m_NearFriendPage.Destroy();
            this.ClearEvent();
        }

        /// <summary>
        /// Compares by Equals against each inspector toggle; an unknown toggle yields null.
        /// </summary>
        private PageUnitBase GetPageByToggle(ToggleEx toggle)
        {
            if (toggle.Equals(this.m_Toggles.Friend))
            {
                return this.m_FriendPage;
            }
            else if (toggle.Equals(this.m_Toggles.Recommand))
            {
                return this.m_NearFriendPage;
            }
            else if (toggle.Equals(this.m_Toggles.Invite))
            {
                return this.m_InviteListPage;
            }
            else if (toggle.Equals(this.m_Toggles.WeaponMaterial))
            {
                return this.m_WeaponMaterialPage;
            }
            else if(toggle.Equals(this.m_Toggles.FBInvite))
            {
                return this.m_FbPage;
            }
            return null;
        }

        /// <summary>
        /// Reacts only to a toggle turning on, because the group also sends the off event for the
        /// toggle being left; the matching page is shown and every other page in mPages is hidden.
        /// </summary>
        private void MenuToggle_OnValueChanged(ToggleEx toggle, bool isOn)
        {
            if (isOn == false)
            {
                return;
            }

            // When page is null, no entry in mPages matches, so every page is hidden.
            var page = this.GetPageByToggle(toggle);

            for (int i = 0; i < this.mPages.Count; i++)
            {
                var p = this.mPages[i];

                if (p.Equals(page))
                {
                    p.Show();
                }
                else
                {
                    p.Hide();
                }
            }
        }

        /// <summary>
        /// Badge refresh for a successful invite; result 1 is the success code these handlers
        /// check.
        /// </summary>
        private void Socket_FriendInvite(int result, string msg)
        {
            if (result != 1)
            {
                return;
            }

            this.UpdateInviteRequestCount();
        }

        /// <summary>
        /// A failed delete leaves the invite badge untouched.
        /// </summary>
        private void Socket_FriendDelete(int result, string msg)
        {
            if (result != 1)
            {
                return;
            }

            this.UpdateInviteRequestCount();
        }

        /// <summary>
        /// Reject, accept and list events refresh the badge whatever their result, unlike invite
        /// and delete above.
        /// </summary>
        private void Socket_FriendReject(int result, string msg)
        {
            this.UpdateInviteRequestCount();
        }

        private void Socket_FriendAccept(int result, string msg)
        {
            this.UpdateInviteRequestCount();
        }

        private void Socket_FriendGetList(int result, string msg)
        {
            this.UpdateInviteRequestCount();
        }

        /// <summary>
        /// Badge count is the number of received materials plus one if the player may still ask;
        /// for example 2 received and CanAskWeaponMaterial true shows 3.
        /// </summary>
        private void UpdateWeaponMaterialGotCount()
        {
            var canAsk = ClientData.Instance.CanAskWeaponMaterial ? 1 : 0;
            var totalGot = ClientData.Instance.WeaponMaterialGot + canAsk;
            this.m_Notifies.WeaponMaterial.Update(totalGot);
        }

        /// <summary>
        /// Order matters: the tween starts first, then the subscriptions are made, then the badges
        /// are read from current ClientData, and only then is a tab selected, so the page handlers
        /// triggered by the toggle run with the panel already listening.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                this.mShowTween.Show();
                // These subscriptions are removed in ClearEvent, which both Hide and OnDestroy
                // call, so each Show must be matched by a Hide or the handlers stack up.
                ClientData.Instance.Socket_InviteFriend += this.Socket_FriendInvite;
                ClientData.Instance.Socket_AcceptFriend += this.Socket_FriendAccept;
                // Accept and accept-all share one handler because both only refresh the invite
                // badge.
                ClientData.Instance.Socket_AcceptAllFriend += this.Socket_FriendAccept;
                ClientData.Instance.Socket_RejectFriend += this.Socket_FriendReject;
                ClientData.Instance.Socket_DeleteFriend += this.Socket_FriendDelete;
                ClientData.Instance.Socket_GetFriendList += this.Socket_FriendGetList;
                ClientData.Instance.Event_UpdateFbCanInvite += this.Socket_Event_UpdateFbCanInvite;
                this.UpdateWeaponMaterialGotCount();
                this.UpdateInviteRequestCount();
                // Called directly to seed the Facebook badge from FbData without waiting for the
                // event.
                this.Socket_Event_UpdateFbCanInvite();
                // Asks the server for the weapon-material request amount on every Show.
                FriendUtility.GetWeaponMaterialRequestAmount();

                // With no arguments the friend tab is selected; with arguments, the first integer
                // is treated as a CellType.
                if (args != null)
                {
                    var _type = args.GetInt(0, 0);
                    var _page = this.GetToggleByType(_type);

                    if (_page != null)
                    {
                        // If the requested tab is already on, the handler is called directly
                        // rather than relying on a change of isOn, so the matching page is still
                        // shown.
                        if (_page.isOn)
                        {
                            this.MenuToggle_OnValueChanged(_page, true);
                        }
                        else
                        {
                            _page.isOn = true;
                        }
                    }
                    else
                    {
                        // An unknown type falls back to the friend tab; turning every toggle off
                        // first means setting Friend to on is a real change that reaches the
                        // handler.
                        this.m_ToggleGroup.SetAllTogglesOff();
                        this.m_Toggles.Friend.isOn = true;
                    }
                }
                else
                {
                    this.m_ToggleGroup.SetAllTogglesOff();
                    this.m_Toggles.Friend.isOn = true;
                }
            }
            catch (Exception _ex)
            {
                // Any exception during Show is only logged, so the panel may be left half set up.
                DebugHelper.LogException(_ex);
            }
        }

        /// <summary>
        /// Reverse of the CellType values; for example 2 maps to the Recommand toggle, and 0 or 6
        /// returns null.
        /// </summary>
        private ToggleEx GetToggleByType(int _type)
        {
            switch ((CellType)_type)
            {
                case CellType.Friend:
                    return this.m_Toggles.Friend;
                case CellType.RecommandFriend:
                    return this.m_Toggles.Recommand;
                case CellType.Invite:
                    return this.m_Toggles.Invite;
                case CellType.FbInvite:
                    return this.m_Toggles.FBInvite;
                case CellType.WeaponMaterial:
                    return this.m_Toggles.WeaponMaterial;
            }

            return null;
        }

        /// <summary>
        /// Besides the tween and event cleanup, this clears the shared system dialog's confirm and
        /// cancel callbacks and hides every page, so reopening starts from a clean state.
        /// </summary>
        public override void Hide()
        {
            this.mShowTween.Hide();
            this.ClearEvent();
            // The system message dialog is shared through LobbyModal, so any callback a page set
            // on it is dropped here when leaving.
            LobbyModal.Instance.SystemMessageDialog.Event_Confirm = null;
            LobbyModal.Instance.SystemMessageDialog.Event_Cancel = null;

            for (int i = 0; i < this.mPages.Count; i++)
            {
                this.mPages[i].Hide();
            }
        }

        /// <summary>
        /// Guarded by a null check on ClientData.Instance, so it still runs during teardown when
        /// that singleton may already be gone.
        /// </summary>
        private void ClearEvent()
        {
            if (ClientData.Instance != null)
            {
                ClientData.Instance.Socket_InviteFriend -= this.Socket_FriendInvite;
                ClientData.Instance.Socket_AcceptFriend -= this.Socket_FriendAccept;
                ClientData.Instance.Socket_AcceptAllFriend -= this.Socket_FriendAccept;
                ClientData.Instance.Socket_RejectFriend -= this.Socket_FriendReject;
                ClientData.Instance.Socket_DeleteFriend -= this.Socket_FriendDelete;
                ClientData.Instance.Socket_GetFriendList -= this.Socket_FriendGetList;
                ClientData.Instance.Event_UpdateFbCanInvite -= this.Socket_Event_UpdateFbCanInvite;
            }
        }

        /// <summary>
        /// CompanyInviteRequest supplies the invite badge count.
        /// </summary>
        private void UpdateInviteRequestCount()
        {
            this.m_Notifies.Invite.Update(ClientData.Instance.CompanyInviteRequest);
        }

        /// <summary>
        /// Also subscribed to Event_UpdateFbCanInvite, so the Facebook badge follows
        /// FbData.InviteCount whenever that event fires while the panel is shown.
        /// </summary>
        private void Socket_Event_UpdateFbCanInvite()
        {
            this.m_Notifies.Fb.Update(ClientData.Instance.FbData.InviteCount);
        }

        /// <summary>
        /// Page that shows or hides an embedded Facebook panel.
        /// </summary>
        [Serializable]
        private class FbPageUnit : PageUnitBase
        {
            [SerializeField]
            private CommunityFacebookPanel m_FbPanel = null;

            protected override void Init_Inter()
            {
                base.Init_Inter();
            }

            protected override void Show_Inter()
            {
                base.Show_Inter();
                // The panel's GameObject is activated before its Show is called.
                this.m_FbPanel.gameObject.SetActive(true);
                this.m_FbPanel.Show();
            }

            protected override void Hide_Inter()
            {
                base.Hide_Inter();
                // Hide runs while the object is still active, and only then is the object
                // deactivated.
                this.m_FbPanel.Hide();
                this.m_FbPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Friend list page: requests the friend list, filters ClientData.Friends to confirmed
        /// friends, sorts them and feeds them to an EnhancedScroller.
        /// </summary>
        [Serializable]
        private class FriendListPageUnit : PageUnitBase, IEnhancedScrollerDelegate
        {
            [Serializable]
            private class Texts
            {
                public Text MyName;
                public Text MyFUId;
                public Text MyLevel;
                public Text AddByFUID;
                public Text NoDataTip;
            }

            [Serializable]
            private class Buttons
            {
                public Button AddByFUID;
            }

            [SerializeField]
            private GameObject m_PageRoot = null;

            [SerializeField]
            private EnhancedScroller m_EnhancedScroller = null;

            [SerializeField]
            private CommunityFriendCell m_CellPrefab = null;

            [SerializeField]
            private Texts m_Texts = null;

            [SerializeField]
            private Buttons m_Btns = null;

            /// <summary>
            /// Time of the last list request; the starting value of -1 means the first Show
            /// requests only once Time.time exceeds 9, otherwise the empty cache is shown.
            /// </summary>
            private float mLastRequest = -1;
            /// <summary>
            /// Rows the scroller currently reads; refilled from a source list by SetDisplayData.
            /// </summary>
            private SmallList<FriendData> mDisplayData = new SmallList<FriendData>();
            /// <summary>
            /// Cache of sorted friends kept between shows so a throttled Show can redraw without a
            /// request.
            /// </summary>
            private SmallList<FriendData> mFriendsListData = new SmallList<FriendData>();

            /// <summary>
            /// Sent to each cell so it renders in friend mode, and passed back to the lobby so
            /// returning from a profile reopens this tab.
            /// </summary>
            private int mDataType { get { return (int)CellType.Friend; } }

            /// <summary>
            /// Removes the page's socket subscriptions and detaches the scroller delegate.
            /// </summary>
            protected override void DestroyClear()
            {
                base.DestroyClear();
                this.ClearEvent();
                this.m_EnhancedScroller.Delegate = null;
            }

            /// <summary>
            /// Delete results are routed to the list handler too, so a deletion rebuilds the list
            /// from ClientData.
            /// </summary>
            private void ClearEvent()
            {
                if (ClientData.Instance != null)
                {
                    ClientData.Instance.Socket_GetFriendList -= this.Socket_FriendGetList;
                    ClientData.Instance.Socket_InviteFriend -= this.Socket_FriendInvite;
                    ClientData.Instance.Socket_DeleteFriend -= this.Socket_FriendGetList;
                }
            }

            /// <summary>
            /// Listeners are cleared before adding, so repeated Init calls leave one click handler.
            /// Scrolling stays disabled until the page is shown.
            /// </summary>
            protected override void Init_Inter()
            {
                base.Init_Inter();
                this.m_Btns.AddByFUID.onClick.RemoveAllListeners();
                this.m_Btns.AddByFUID.onClick.AddListener(this.OnAddFriendByFuidClick);
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_EnhancedScroller.Delegate = this;
                this.m_Texts.AddByFUID.text = Localization.Get("介面文字/新增同盟");
            }

            /// <summary>
            /// Subscribes while visible, fills the player's own name, ID and level, then either
            /// requests a fresh list or redraws from the cache.
            /// </summary>
            protected override void Show_Inter()
            {
                base.Show_Inter();
                this.m_PageRoot.SetActive(true);
                // These three subscriptions are removed in Hide_Inter through ClearEvent.
                ClientData.Instance.Socket_GetFriendList += this.Socket_FriendGetList;
                ClientData.Instance.Socket_InviteFriend += this.Socket_FriendInvite;
                ClientData.Instance.Socket_DeleteFriend += this.Socket_FriendGetList;
                this.m_EnhancedScroller.ScrollRect.enabled = true;
                this.m_Texts.MyName.text = ClientData.Instance.UserData.name;
                this.m_Texts.MyFUId.text = ClientData.Instance.UserData.fuid;
                this.m_Texts.MyLevel.text = string.Format("LV {0}", ClientData.Instance.UserData.level);

                // Throttle: more than 10 seconds since the last request sends a new one. For
                // example, shows at 30 s and 35 s send one request at 30 s, and the 35 s show
                // redraws the cache.
                if (Time.time - this.mLastRequest > 10)
                {
                    this.mLastRequest = Time.time;
                    FriendUtility.GetFriendList(false);
                }
                else
                {
                    // Throttled path: the list from the previous response is shown.
                    this.SetDisplayData(this.mFriendsListData);
                }
            }

            protected override void Hide_Inter()
            {
                base.Hide_Inter();
                this.ClearEvent();
                // The scroll resets to the top, so the next show starts at the first row.
                this.m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_PageRoot.SetActive(false);
            }

            /// <summary>
            /// Copies the entries into mDisplayData rather than keeping the caller's list, then
            /// toggles the empty-list tip and reloads the scroller from the top.
            /// </summary>
            private void SetDisplayData(SmallList<FriendData> _data)
            {
                this.mDisplayData.Clear();

                for (var i = 0; i < _data.Count; i++)
                {
                    this.mDisplayData.Add(_data[i]);
                }

                // The tip text is set and the tip shown only when no rows exist.
                if (this.GetNumberOfCells(this.m_EnhancedScroller) == 0)
                {
                    this.m_Texts.NoDataTip.text = Localization.Get("介面文字/無好友");
                    this.m_Texts.NoDataTip.enabled = true;
                }
                else
                {
                    this.m_Texts.NoDataTip.enabled = false;
                }

                // A normalized vertical position of 1 is the top of the list.
                this.m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
                this.m_EnhancedScroller.ReloadData();
            }

            #region EnhancedScroller Handlers

            /// <summary>
            /// EnhancedScroller delegate: one cell per display entry.
            /// </summary>
            public int GetNumberOfCells(EnhancedScroller scroller)
            {
                return this.mDisplayData.Count;
            }

            /// <summary>
            /// Every row has a fixed height of 160 units.
            /// </summary>
            public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
            {
                return 160f;
            }

            /// <summary>
            /// Reuses or creates a view from the prefab, records its data index and binds it to the
            /// row with this page's mode.
            /// </summary>
            public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
            {
                CommunityFriendCell cellView = scroller.GetCellView(this.m_CellPrefab) as CommunityFriendCell;
                cellView.dataIndex = dataIndex;
                cellView.UpdateCell(this.mDataType, this.mDisplayData[dataIndex]);
                return cellView;
            }

            #endregion

            /// <summary>
            /// Cell click events are attached only when a view is first created; recycled views
            /// keep them, so each view gets each handler once.
            /// </summary>
            public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
            {
                var cellView = UnityEngine.Object.Instantiate(prefab).GetComponent<CommunityFriendCell>();
                cellView.FunctionButtonClicked += this.CellFunctionButton_OnClick;
                cellView.DetailButtonClicked += this.CellDetailButton_OnClick;
                return cellView;
            }

            /// <summary>
            /// The function button on a friend cell opens the delete confirmation for that friend.
            /// </summary>
            private void CellFunctionButton_OnClick(FriendData data)
            {
                LobbyModal.Instance.CommunityFriendDeletePanel.Show(data);
            }

            /// <summary>
            /// Subscribes before sending the request so the response reaches this page.
            /// </summary>
            private void CellDetailButton_OnClick(FriendData data)
            {
                ClientData.Instance.Socket_PlayerDetailData += this.Socket_PlayerDetailData;
                FriendUtility.GetPlayerDetail(data.UId);
            }

            /// <summary>
            /// The handler removes itself first, so each request is handled once; it then opens the
            /// player info page with a callback that returns here.
            /// </summary>
            private void Socket_PlayerDetailData(ClientData.PlayerDetailData _data)
            {
                ClientData.Instance.Socket_PlayerDetailData -= this.Socket_PlayerDetailData;
                LobbyModal.Instance.LoadingModal.Hide();
                // Back action from the player info page.
                Action _backCb = () =>
                {
                    this.GlobalBack_forPlayerDetailUI();
                };
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo, _data, _backCb);
            }

            /// <summary>
            /// Switches back to this panel, passing this page's CellType so the friend tab is
            /// selected again.
            /// </summary>
            private void GlobalBack_forPlayerDetailUI()
            {
                if (Ixvirex.Lobby.Instance != null)
                {
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityFriend, this.mDataType);
                }
            }

            private void OnAddFriendByFuidClick()
            {
                LobbyModal.Instance.CommunityFriendAddModal.Show();
            }

            /// <summary>
            /// Hides the loading modal first on every path. On failure the server message is shown
            /// and the cached list is left as it was.
            /// </summary>
            private void Socket_FriendGetList(int result, string msg)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result != 1)
                {
                    ErrorHandler.ShowError(msg);
                    return;
                }

                // Friends in ClientData with relationship Friend are kept; the other relationships
                // are skipped.
                var _allFriends = ClientData.Instance.Friends;
                var _friends = new List<FriendData>();
                // _list is the same object as mFriendsListData, so clearing the field also empties
                // _list before it is refilled.
                var _list = this.mFriendsListData;
                this.mFriendsListData.Clear();

                foreach (var _data in _allFriends.Values)
                {
                    if (_data.Relationship == FriendData.RelationType.Friend)
                    {
                        _friends.Add(_data);
                    }
                }

                // Sorted with CompareTo passing false; the near-friend page passes true instead.
                _friends.Sort(this.CompareFriendLogin);

                for (var i = 0; i < _friends.Count; i++)
                {
                    _list.Add(_friends[i]);
                }

                this.SetDisplayData(_list);
            }

            /// <summary>
            /// Comparison delegate handed to List.Sort.
            /// </summary>
            private int CompareFriendLogin(FriendData _friendA, FriendData _friendB)
            {
                return _friendA.CompareTo(_friendB, false);
            }

            /// <summary>
            /// A successful invite rebuilds the friend list from ClientData; failures are ignored.
            /// </summary>
            private void Socket_FriendInvite(int result, string msg)
            {
                if (result != 1)
                {
                    return;
                }

                // The empty message is never shown, because result is 1 here.
                this.Socket_FriendGetList(result, string.Empty);
            }
        }

        /// <summary>
        /// Incoming-invite page: lists entries with relationship BeInvited and offers per-row and
        /// bulk accept or reject.
        /// </summary>
        [Serializable]
        private class InviteListPageUnit : PageUnitBase, IEnhancedScrollerDelegate
        {
            [Serializable]
            private class Texts
            {
                public Text MyName;
                public Text MyFUId;
                public Text MyLevel;
                public Text NoDataTip;
                public Text AgreeAll;
                public Text RejectAll;
            }

            [Serializable]
            private class Buttons
            {
                public Button AgreeAll;
                public Button RejectAll;
            }

            [SerializeField]
            private GameObject m_PageRoot = null;

            [SerializeField]
            private EnhancedScroller m_EnhancedScroller = null;

            [SerializeField]
            private CommunityFriendCell m_CellPrefab = null;

            [SerializeField]
            private Texts m_Texts = null;

            [SerializeField]
            private Buttons m_Btns = null;

            /// <summary>
            /// Same 10-second request throttle as the friend page.
            /// </summary>
            private float mLastRequest = -1;
            private SmallList<FriendData> mDisplayData = new SmallList<FriendData>();
            /// <summary>
            /// Cache of sorted invites kept between shows.
            /// </summary>
            private SmallList<FriendData> mInviteFriendsListData = new SmallList<FriendData>();

            private int mDataType { get { return (int)CellType.Invite; } }

            /// <summary>
            /// Only detaches the scroller delegate.
            /// </summary>
            protected override void DestroyClear()
            {
                base.DestroyClear();
                this.m_EnhancedScroller.Delegate = null;
            }

            /// <summary>
            /// Bulk buttons start disabled and are enabled by SetDisplayData only once at least one
            /// invite is listed.
            /// </summary>
            protected override void Init_Inter()
            {
                base.Init_Inter();
                this.m_Btns.AgreeAll.interactable = false;
                this.m_Btns.AgreeAll.onClick.RemoveAllListeners();
                this.m_Btns.AgreeAll.onClick.AddListener(this.OnAgreeAllClick);
                this.m_Btns.RejectAll.interactable = false;
                this.m_Btns.RejectAll.onClick.RemoveAllListeners();
                this.m_Btns.RejectAll.onClick.AddListener(this.OnRejectAllClick);
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_EnhancedScroller.Delegate = this;
                this.m_Texts.AgreeAll.text = Localization.Get("介面文字/全部同意");
                this.m_Texts.RejectAll.text = Localization.Get("介面文字/全部取消");
                this.m_Texts.NoDataTip.text = Localization.Get("介面文字/無邀請資料");
            }

            /// <summary>
            /// Subscribes to list, accept, accept-all and reject results while visible; Hide_Inter
            /// removes the same four.
            /// </summary>
            protected override void Show_Inter()
            {
                base.Show_Inter();
                this.m_PageRoot.SetActive(true);
                ClientData.Instance.Socket_GetFriendList += this.Socket_FriendGetList;
                ClientData.Instance.Socket_AcceptFriend += this.Socket_FriendAccept;
                ClientData.Instance.Socket_AcceptAllFriend += this.Socket_FriendAccept;
                ClientData.Instance.Socket_RejectFriend += this.Socket_FriendReject;
                this.m_EnhancedScroller.ScrollRect.enabled = true;
                this.m_Texts.MyName.text = ClientData.Instance.UserData.name;
                this.m_Texts.MyFUId.text = ClientData.Instance.UserData.fuid;
                this.m_Texts.MyLevel.text = string.Format("LV {0}", ClientData.Instance.UserData.level);

                // Throttle: a new list request only after more than 10 seconds, otherwise the
                // cached invites are redrawn.
                if (Time.time - this.mLastRequest > 10)
                {
                    this.mLastRequest = Time.time;
                    FriendUtility.GetFriendList(false);
                }
                else
                {
                    this.SetDisplayData(this.mInviteFriendsListData);
                }
            }

            /// <summary>
            /// Unsubscribes the handlers added in Show_Inter and disables scrolling; the scroll
            /// position is not reset here.
            /// </summary>
            protected override void Hide_Inter()
            {
                base.Hide_Inter();
                ClientData.Instance.Socket_GetFriendList -= this.Socket_FriendGetList;
                ClientData.Instance.Socket_AcceptFriend -= this.Socket_FriendAccept;
                ClientData.Instance.Socket_AcceptAllFriend -= this.Socket_FriendAccept;
                ClientData.Instance.Socket_RejectFriend -= this.Socket_FriendReject;
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_PageRoot.SetActive(false);
            }

            /// <summary>
            /// With zero rows the tip is shown and both bulk buttons are disabled; with one or more
            /// rows the reverse.
            /// </summary>
            private void SetDisplayData(SmallList<FriendData> _data)
            {
                this.mDisplayData.Clear();

                for (var i = 0; i < _data.Count; i++)
                {
                    this.mDisplayData.Add(_data[i]);
                }

                var hasNumber = this.GetNumberOfCells(this.m_EnhancedScroller) > 0;
                this.m_Texts.NoDataTip.enabled = !hasNumber;
                this.m_Btns.AgreeAll.interactable = hasNumber;
                this.m_Btns.RejectAll.interactable = hasNumber;
                this.m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
                this.m_EnhancedScroller.ReloadData();
            }

            #region EnhancedScroller Handlers

            public int GetNumberOfCells(EnhancedScroller scroller)
            {
                return this.mDisplayData.Count;
            }

            public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
            {
                return 160f;
            }

            public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
            {
                CommunityFriendCell cellView = scroller.GetCellView(this.m_CellPrefab) as CommunityFriendCell;
                cellView.dataIndex = dataIndex;
                cellView.UpdateCell(this.mDataType, this.mDisplayData[dataIndex]);
                return cellView;
            }

            #endregion

            /// <summary>
            /// Invite cells raise agree, disagree and detail events, each attached once per created
            /// view.
            /// </summary>
            public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
            {
                var cellView = UnityEngine.Object.Instantiate(prefab).GetComponent<CommunityFriendCell>();
                cellView.AgreeButtonClicked += this.CellAcceptButton_OnClick;
                cellView.DisagreeButtonClicked += this.CellRejectButton_OnClick;
                cellView.DetailButtonClicked += this.CellDetailButton_OnClick;
                return cellView;
            }

            /// <summary>
            /// Opens the response panel for this invite with true; the reject path passes false.
            /// </summary>
            private void CellAcceptButton_OnClick(FriendData data)
            {
                LobbyModal.Instance.CommunityFriendResponsePanel.Show(Localization.Get("介面文字/訊息"), Localization.Get("介面文字/同盟確認"), data.UId, true);
            }

            /// <summary>
            /// Opens the same response panel with different localized texts and false.
            /// </summary>
            private void CellRejectButton_OnClick(FriendData data)
            {
                LobbyModal.Instance.CommunityFriendResponsePanel.Show(Localization.Get("系統訊息/不同意同盟"), Localization.Get("系統訊息/不同意同盟內文"), data.UId, false);
            }

            private void CellDetailButton_OnClick(FriendData data)
            {
                ClientData.Instance.Socket_PlayerDetailData += this.Socket_PlayerDetailData;
                FriendUtility.GetPlayerDetail(data.UId);
            }

            private void Socket_PlayerDetailData(ClientData.PlayerDetailData _data)
            {
                ClientData.Instance.Socket_PlayerDetailData -= this.Socket_PlayerDetailData;
                LobbyModal.Instance.LoadingModal.Hide();
                Action _backCb = () =>
                {
                    this.GlobalBack_forPlayerDetailUI();
                };
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo, _data, _backCb);
            }

            private void GlobalBack_forPlayerDetailUI()
            {
                if (Ixvirex.Lobby.Instance != null)
                {
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityFriend, this.mDataType);
                }
            }

            /// <summary>
            /// Bulk accept; the result arrives through the accept-all event, which uses
            /// Socket_FriendAccept.
            /// </summary>
            private void OnAgreeAllClick()
            {
                FriendUtility.AcceptAllFriends();
            }

            private void OnRejectAllClick()
            {
                FriendUtility.RejectAllFriends();
            }

            /// <summary>
            /// Same comparison as the friend page, with false.
            /// </summary>
            private int CompareFriendLogin(FriendData _friendA, FriendData _friendB)
            {
                return _friendA.CompareTo(_friendB, false);
            }

            /// <summary>
            /// Rebuilds the invite cache from ClientData.Friends and redraws it; _list and
            /// mInviteFriendsListData are the same object.
            /// </summary>
            private void ReloadData()
            {
                var _allFriends = ClientData.Instance.Friends;
                var _friends = new List<FriendData>();
                var _list = this.mInviteFriendsListData;
                this.mInviteFriendsListData.Clear();

                foreach (var _data in _allFriends.Values)
                {
                    // Only entries with relationship BeInvited are listed.
                    if (_data.Relationship == FriendData.RelationType.BeInvited)
                    {
                        _friends.Add(_data);
                    }
                }

                _friends.Sort(this.CompareFriendLogin);

                for (var i = 0; i < _friends.Count; i++)
                {
                    _list.Add(_friends[i]);
                }

                this.SetDisplayData(_list);
            }

            /// <summary>
            /// A failed list result is ignored and does not hide the loading modal.
            /// </summary>
            private void Socket_FriendGetList(int result, string msg)
            {
                if (result != 1)
                {
                    return;
                }

                this.ReloadData();
            }

            /// <summary>
            /// On success, shows a message and rebuilds the list from ClientData without a server
            /// request; on failure, shows the server message.
            /// </summary>
            private void Socket_FriendReject(int result, string msg)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result == 1)
                {
                    LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get("介面文字/訊息"), Localization.Get("介面文字/拒絕對方邀請"));
                    this.ReloadData();
                }
                else
                {
                    ErrorHandler.ShowError(msg);
                }
            }

            /// <summary>
            /// Accept and accept-all both land here; success shows a confirmation and rebuilds the
            /// list.
            /// </summary>
            private void Socket_FriendAccept(int result, string msg)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result == 1)
                {
                    LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get("系統訊息/成為好友"), Localization.Get("系統訊息/成為好友內文"));
                    // Passes result 1 so the list handler proceeds to ReloadData.
                    this.Socket_FriendGetList(1, string.Empty);
                }
                else
                {
                    ErrorHandler.ShowError(msg);
                }
            }
        }

        /// <summary>
        /// Nearby-player page: the player turns location on or off, and while it is on a
        /// recommendation list is requested and sorted for the scroller.
        /// </summary>
        [Serializable]
        private class NearFriendPageUnit : PageUnitBase, IEnhancedScrollerDelegate
        {
            [Serializable]
            private class Texts
            {
                public Text Enable;
                public Text IsEnabling;
                public Text Disable;
                public Text Status;
                public Text NoDatatTip;
            }

            [Serializable]
            private class Buttons
            {
                public Button Enable;
                public Button Disable;
            }

            /// <summary>
            /// Status colour when location is off.
            /// </summary>
            private static Color ColorOfInactive = new Color(1.0f, 0f, 0f);
            /// <summary>
            /// Status colour when location is on: green channel 101/256, about 0.39, with full red.
            /// </summary>
            private static Color ColorOfActive = new Color(101f / 256, 1, 0);

            [SerializeField]
            private GameObject m_PageRoot = null;

            [SerializeField]
            private EnhancedScroller m_EnhancedScroller = null;

            [SerializeField]
            private CommunityFriendCell m_CellPrefab = null;

            [SerializeField]
            private Texts m_Texts = null;

            [SerializeField]
            private Buttons m_Buttons = null;

            /// <summary>
            /// True while the enable coroutine runs; it blocks a second start and switches the
            /// buttons to the in-progress label.
            /// </summary>
            private bool mIsUpdatingLocation = false;
            /// <summary>
            /// ID of the last player invited from this page; Socket_FriendInvite uses it to find
            /// which row to mark.
            /// </summary>
            private string mPendingFUId;
            /// <summary>
            /// Same 10-second throttle as the other list pages.
            /// </summary>
            private float mLastRequest = -1;
            private SmallList<FriendData> mDisplayData = new SmallList<FriendData>();
            private SmallList<FriendData> mRecommendData = new SmallList<FriendData>();
            /// <summary>
            /// Never filled; shown when location is off so the list appears empty.
            /// </summary>
            private SmallList<FriendData> mEmptyData = new SmallList<FriendData>();

            /// <summary>
            /// CellType value for recommendation cells.
            /// </summary>
            private int mDataType { get { return (int)CellType.RecommandFriend; } }

            protected override void DestroyClear()
            {
                base.DestroyClear();
                this.ClearEvent();
                this.m_EnhancedScroller.Delegate = null;
            }

            private void ClearEvent()
            {
                if (ClientData.Instance != null)
                {
                    ClientData.Instance.Socket_RecommandFriend -= this.Socket_FriendRecommand;
                    ClientData.Instance.Socket_InviteFriend -= this.Socket_FriendInvite;
                }
            }

            /// <summary>
            /// Sets localized labels and clears the status text. The button listeners here are
            /// added without a prior removal.
            /// </summary>
            protected override void Init_Inter()
            {
                base.Init_Inter();
                this.m_Texts.NoDatatTip.text = Localization.Get("介面文字/請開啟定位功能");
                this.m_Texts.Disable.text = Localization.Get("介面文字/關閉定位");
                this.m_Texts.Enable.text = Localization.Get("介面文字/開啟定位");
                this.m_Texts.IsEnabling.text = Localization.Get("介面文字/開啟中");
                this.m_Texts.Status.text = string.Empty;
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_EnhancedScroller.Delegate = this;
                this.m_Buttons.Enable.onClick.AddListener(this.OnEnableButtonClick);
                this.m_Buttons.Disable.onClick.AddListener(this.OnDisableButtonClick);
            }

            /// <summary>
            /// Resets the updating flag, removes then re-adds its two subscriptions so they are
            /// never doubled, and refreshes buttons and list.
            /// </summary>
            protected override void Show_Inter()
            {
                base.Show_Inter();
                this.mIsUpdatingLocation = false;
                this.ClearEvent();
                ClientData.Instance.Socket_RecommandFriend += this.Socket_FriendRecommand;
                ClientData.Instance.Socket_InviteFriend += this.Socket_FriendInvite;
                this.m_EnhancedScroller.ScrollRect.enabled = true;
                this.m_PageRoot.SetActive(true);
                this.Refresh();
            }

            /// <summary>
            /// Location off shows the empty list without a request. Otherwise a request is sent if
            /// more than 10 seconds passed, or the cached recommendations are redrawn.
            /// </summary>
            private void RefreshList()
            {
                if (PlayerPrefsManager.LocationActivated == false)
                {
                    this.SetDisplayData(this.mEmptyData);
                    return;
                }

                if (Time.time - this.mLastRequest > 10f)
                {
                    this.mLastRequest = Time.time;
                    FriendUtility.GetRecommandList();
                }
                else
                {
                    this.SetDisplayData(this.mRecommendData);
                }
            }

            /// <summary>
            /// Removes the two subscriptions, resets the scroll to the top and hides the page.
            /// </summary>
            protected override void Hide_Inter()
            {
                base.Hide_Inter();
                ClientData.Instance.Socket_RecommandFriend -= this.Socket_FriendRecommand;
                ClientData.Instance.Socket_InviteFriend -= this.Socket_FriendInvite;
                this.m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
                this.m_EnhancedScroller.ScrollRect.enabled = false;
                this.m_PageRoot.SetActive(false);
            }

            /// <summary>
            /// Ignores clicks while an enable run is already in progress.
            /// </summary>
            private void OnEnableButtonClick()
            {
                if (this.mIsUpdatingLocation) return;
                StartCo(this.EnableAndWaitUpdate_co());
            }

            /// <summary>
            /// Coroutine run on the host MonoBehaviour through StartCo. The flag is set and the UI
            /// refreshed before waiting, so the in-progress label shows during the permission
            /// request.
            /// </summary>
            private IEnumerator EnableAndWaitUpdate_co()
            {
                mIsUpdatingLocation = true;
                Refresh();

                // A permission request is issued only when location is not yet permitted; the
                // coroutine waits for it to finish.
                if (!PermissionManager.IsPermitted(UserPermission.Location))
                {
                    yield return StartCo(PermissionManager.ReuestPermission_co(UserPermission.Location, this.mMono));
                }

                // The permission state after the request decides the saved setting, so a denial
                // stores false.
                var active = PermissionManager.IsPermitted(UserPermission.Location);
                PlayerPrefsManager.LocationActivated = active;

                // When permitted, the device location is updated and the coroutine waits one more
                // second before the final refresh.
                if (active)
                {
                    yield return StartCo(ClientData.Instance.UpdateDeviceLocation_co());
                    yield return new WaitForSeconds(1.0f);
                }

                // Clearing the flag before Refresh brings back the Enable or Disable button and
                // lets RefreshList request data.
                mIsUpdatingLocation = false;
                Refresh();
            }

            /// <summary>
            /// Turning location off only changes the saved setting; the refresh then shows the
            /// empty list.
            /// </summary>
            private void OnDisableButtonClick()
            {
                PlayerPrefsManager.LocationActivated = false;
                this.Refresh();
            }

            /// <summary>
            /// Copies entries into mDisplayData and toggles the tip; the tip text set in Init asks
            /// the player to enable location.
            /// </summary>
            private void SetDisplayData(SmallList<FriendData> _data)
            {
                this.mDisplayData.Clear();

                for (var i = 0; i < _data.Count; i++)
                {
                    this.mDisplayData.Add(_data[i]);
                }

                var hasNumber = this.GetNumberOfCells(this.m_EnhancedScroller) > 0;
                this.m_Texts.NoDatatTip.enabled = !hasNumber;
                this.m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
                this.m_EnhancedScroller.ReloadData();
            }

            /// <summary>
            /// Rebuilds the button and status state from the saved setting and the updating flag,
            /// then refreshes the list. For example, not updating with location on shows only
            /// Disable and the green status.
            /// </summary>
            private void Refresh()
            {
                var active = PlayerPrefsManager.LocationActivated;

                // While updating, only the in-progress label is visible and neither button can be
                // pressed.
                this.m_Texts.IsEnabling.gameObject.SetActive(mIsUpdatingLocation);
                this.m_Buttons.Enable.gameObject.SetActive(!mIsUpdatingLocation && !active);
                this.m_Buttons.Disable.gameObject.SetActive(!mIsUpdatingLocation && active);
                // Status text and colour both follow the saved location setting.
                this.m_Texts.Status.text = Localization.Get(active ? "介面文字/定位權限:開" : "介面文字/定位權限:關");
                this.m_Texts.Status.color = active ? ColorOfActive : ColorOfInactive;

                this.RefreshList();
            }

            #region EnhancedScroller Handlers

            public int GetNumberOfCells(EnhancedScroller scroller)
            {
                return this.mDisplayData.Count;
            }

            public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
            {
                return 160f;
            }

            public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
            {
                CommunityFriendCell cellView = scroller.GetCellView(this.m_CellPrefab) as CommunityFriendCell;
                cellView.dataIndex = dataIndex;
                cellView.UpdateCell(this.mDataType, this.mDisplayData[dataIndex]);
                return cellView;
            }

            #endregion

            /// <summary>
            /// Recommendation cells raise function and detail events, attached once per created
            /// view.
            /// </summary>
            public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
            {
                var cellView = UnityEngine.Object.Instantiate(prefab).GetComponent<CommunityFriendCell>();
                cellView.FunctionButtonClicked += this.CellFunctionButton_OnClick;
                cellView.DetailButtonClicked += CellDetailButton_OnClick;
                return cellView;
            }

            /// <summary>
            /// The function button sends an invite by UID and remembers that ID for the reply.
            /// </summary>
            private void CellFunctionButton_OnClick(FriendData data)
            {
                this.mPendingFUId = data.UId;
                FriendUtility.AddFriendByUID(data.UId);
            }

            private void CellDetailButton_OnClick(FriendData data)
            {
                ClientData.Instance.Socket_PlayerDetailData += this.Socket_PlayerDetailData;
                FriendUtility.GetPlayerDetail(data.UId);
            }

            private void Socket_PlayerDetailData(ClientData.PlayerDetailData _data)
            {
                ClientData.Instance.Socket_PlayerDetailData -= this.Socket_PlayerDetailData;
                LobbyModal.Instance.LoadingModal.Hide();
                Action _backCb = () =>
                {
                    this.GlobalBack_forPlayerDetailUI();
                };
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo, _data, _backCb);
            }

            private void GlobalBack_forPlayerDetailUI()
            {
                if (Ixvirex.Lobby.Instance != null)
                {
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityFriend, this.mDataType);
                }
            }

            /// <summary>
            /// On success, marks the row with mPendingFUId as invited and redraws only the visible
            /// cells without reloading the list.
            /// </summary>
            private void Socket_FriendInvite(int result, string msg)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result != 1)
                {
                    return;
                }

                // Stops at the first matching row. The same object is in mRecommendData, so the
                // change persists when the cache is redrawn later.
                for (var i = 0; i < this.mDisplayData.Count; i++)
                {
                    if (string.Equals(this.mPendingFUId, this.mDisplayData[i].UId))
                    {
                        this.mDisplayData[i].Relationship = FriendData.RelationType.Invite;
                        break;
                    }
                }

                // Redraws the visible cells so the changed relationship is displayed.
                this.m_EnhancedScroller.RefreshActiveCellViews();
            }

            /// <summary>
            /// On failure, shows the message and keeps the previous cache. On success, sorts the
            /// received list in place and replaces the cache with it.
            /// </summary>
            private void Socket_FriendRecommand(int result, string msg, List<FriendData> list)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result != 1)
                {
                    ErrorHandler.ShowError(msg);
                    return;
                }

                // Sorted with CompareTo passing true, unlike the false used by the friend and
                // invite pages.
                list.Sort(this.CompareFriendDistance);
                this.mRecommendData.Clear();

                for (int i = 0; i < list.Count; i++)
                {
                    this.mRecommendData.Add(list[i]);
                }

                SetDisplayData(this.mRecommendData);
            }

            /// <summary>
            /// Comparison delegate for the recommendation sort.
            /// </summary>
            private int CompareFriendDistance(FriendData _friendA, FriendData _friendB)
            {
                return _friendA.CompareTo(_friendB, true);
            }
        }

        /// <summary>
        /// Base for the page units, which are plain serialized objects, not components; they borrow
        /// the panel's MonoBehaviour to run coroutines, and the public Show, Hide and Destroy
        /// forward to overridable hooks.
        /// </summary>
        private class PageUnitBase
        {
            /// <summary>
            /// Host behaviour set in Init; StartCo and anything that needs a MonoBehaviour depend
            /// on Init having run first.
            /// </summary>
            protected MonoBehaviour mMono;

            /// <summary>
            /// Stores the host, runs the subclass setup, then hides the page so every page starts
            /// hidden; returns itself so Start can add it to the page list in one call.
            /// </summary>
            public PageUnitBase Init(MonoBehaviour _mono)
            {
                this.mMono = _mono;
                this.Init_Inter();
                this.Hide();
                return this;
            }

            protected virtual void Init_Inter(){}

            /// <summary>
            /// Runs the coroutine on the host MonoBehaviour, so it stops if that behaviour is
            /// disabled or destroyed.
            /// </summary>
            public Coroutine StartCo(IEnumerator _ienum)
            {
                return this.mMono.StartCoroutine(_ienum);
            }

            /// <summary>
            /// Public entry for teardown; subclasses put their cleanup in DestroyClear.
            /// </summary>
            public void Destroy()
            {
                this.DestroyClear();
            }

            public void Show()
            {
                this.Show_Inter();
            }

            protected virtual void Show_Inter()
            { }

            public void Hide()
            {
                this.Hide_Inter();
            }

            protected virtual void Hide_Inter() { }

            protected virtual void DestroyClear()
            {
            }
        }

        /// <summary>
        /// Weapon-material page: requests the support request list and amount, then passes own and
        /// others' requests to the request panel.
        /// </summary>
        [Serializable]
        private class WeaponMaterialPageUnit : PageUnitBase
        {
            [SerializeField]
            private WeaponMaterialRequestPanel m_WeaponMaterialRequestPanel = null;

            [SerializeField]
            private GameObject m_WeaponMaterialCountRoot = null;

            [SerializeField]
            private Text m_WeaponMaterialCount = null;

            /// <summary>
            /// Throttle marker for this page, which uses a 1-second window instead of 10.
            /// </summary>
            private float mLastRequest = -1;

            /// <summary>
            /// Gives the request panel the host behaviour for icon loading; this needs mMono, which
            /// Init sets before calling Init_Inter.
            /// </summary>
            protected override void Init_Inter()
            {
                base.Init_Inter();
                this.m_WeaponMaterialRequestPanel.AssignIconLoaderBehaviour(this.mMono);
            }

            /// <summary>
            /// Subscribes to the list and ask results while visible, then either requests fresh
            /// data or reshows the panel with what it already holds.
            /// </summary>
            protected override void Show_Inter()
            {
                base.Show_Inter();
                ClientData.Instance.Socket_GetWeaponMaterialRequestList += this.Socket_GetWeaponMaterialRequestList;
                ClientData.Instance.Socket_AskWeaponMaterial += this.Socket_AskWeaponMaterial;

                // For example, shows at 5.0 s and 5.5 s send requests only at 5.0 s; the second
                // just shows the panel again.
                if (Time.time - this.mLastRequest > 1)
                {
                    this.mLastRequest = Time.time;
                    FriendUtility.GetWeaponMaterialRequestList();
                    FriendUtility.GetWeaponMaterialRequestAmount();
                }
                else
                {
                    this.m_WeaponMaterialRequestPanel.Show();
                }
            }

            /// <summary>
            /// Unsubscribes the two handlers and hides the request panel.
            /// </summary>
            protected override void Hide_Inter()
            {
                base.Hide_Inter();
                ClientData.Instance.Socket_GetWeaponMaterialRequestList -= this.Socket_GetWeaponMaterialRequestList;
                ClientData.Instance.Socket_AskWeaponMaterial -= this.Socket_AskWeaponMaterial;
                this.m_WeaponMaterialRequestPanel.Hide();
            }

            /// <summary>
            /// Shows the panel, then sets the data, then refreshes it; keepScrollPosition decides
            /// whether the current scroll position is kept, and both handlers pass false.
            /// </summary>
            private void SetDisplayData(WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others, bool keepScrollPosition)
            {
                this.m_WeaponMaterialRequestPanel.Show();
                this.m_WeaponMaterialRequestPanel.SetData(self, others);
                this.m_WeaponMaterialRequestPanel.Refresh(keepScrollPosition);
            }

            #region Handellers

            /// <summary>
            /// Hides the loading modal, then on success shows received support in a modal and
            /// redraws the list; on failure shows the server message.
            /// </summary>
            private void Socket_GetWeaponMaterialRequestList(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others, List<WeaponMaterialSupportData> support)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result == 1)
                {
                    // The support modal opens only for a non-null, non-empty support list.
                    if (support != null && support.Count > 0)
                    {
                        LobbyModal.Instance.WeaponMaterialGetSupportModal.Show(support);
                    }

                    this.SetDisplayData(self, others, false);
                }
                else
                {
                    ErrorHandler.ShowError(msg);
                }
            }

            /// <summary>
            /// Result of asking for material; on success the page redraws from the returned own and
            /// others' requests.
            /// </summary>
            private void Socket_AskWeaponMaterial(int result, string msg, WeaponMaterialRequestData self, List<WeaponMaterialRequestData> others)
            {
                LobbyModal.Instance.LoadingModal.Hide();

                if (result == 1)
                {
                    this.SetDisplayData(self, others, false);
                }
                else
                {
                    ErrorHandler.ShowError(msg);
                }
            }
            #endregion
        }
    }
}
