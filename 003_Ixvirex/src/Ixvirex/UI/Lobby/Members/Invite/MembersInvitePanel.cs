/*
 * Runs the team invite panel, whose three tabs list alliance members, nearby players, or an SNS
 * invite page; any list row can send a member invite. Show resets the state and turns the alliance
 * tab on. Selecting a tab either reuses its cached list or sends a socket command behind a loading
 * modal and starts a 10-second lock. Replies arrive through ClientData events subscribed in Start,
 * become CellData caches, and are copied into mDisplayData, which the EnhancedScroller reads
 * through the delegate methods.
 */
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections;
using System.Collections.Generic;
using static Ixvirex.Tools;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members.Invite
{
    public class MembersInvitePanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// This row model is shared by reference between a tab cache, mDisplayData and a cell, so
        /// marking it invited in one place shows in all of them.
        /// </summary>
        public class CellData
        {
            public FriendData firendData;

            public bool invited;
        }

        enum InvitePage
        {
            Alliance,
            NearbyFriends,
            Sns,
        }

        [SerializeField]
        CanvasGroup m_CanvasGroup;

        [SerializeField]
        EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        EnhancedScrollerCellView m_CellPrefab;

        [SerializeField]
        Text m_NoFriendDataText;

        [SerializeField]
        ToggleEx m_AllianceToggle;

        [SerializeField]
        Text m_AllianceText;

        [SerializeField]
        ToggleEx m_NearbyFriendsToggle;

        [SerializeField]
        Text m_NearbyFriendsText;

        [SerializeField]
        Text m_InputDefaultText;

        [SerializeField]
        Text m_InviteText;

        [SerializeField]
        Text m_LocationText;

        [SerializeField]
        ButtonEx m_InviteByIdButton;

        [SerializeField]
        RawImage m_BackgroundImage;

        [SerializeField]
        InputField m_UserIdInputField;

        [SerializeField]
        ToggleExGroup m_ToggleGroup;

        [SerializeField]
        private ToggleEx m_SnsToggle;

        [SerializeField]
        private GameObject m_SnsPanelGo;

        [SerializeField]
        private GameObject m_ListInviteGo;

        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        private Buttons m_Buttons;

        [Serializable]
        class Texts
        {
            public Text SnsPage;
            public Text SnsTip;
            public Text LineInvite;
        }

        [Serializable]
        class Buttons
        {
            public Button SnsLineInvite;
        }

        /// <summary>
        /// The role passed as args[0] to Show; its name and skin choose the background image.
        /// </summary>
        RoleData mRole;

        MembersTeamInvitePanel mMembersTeamInvitePanel;

        /// <summary>
        /// Set only by the ID button. ShowInviteSuccess uses it to tell ID invites apart from row
        /// invites.
        /// </summary>
        string mEnteredUserId;

        /// <summary>
        /// Each lock is true while a request for its tab was sent less than 10 seconds ago. While a
        /// lock is set, selecting that tab shows the cached data instead of sending the request
        /// again.
        /// </summary>
        bool mLockAllianceUpdate;

        bool mLockNearbyUpdate;

        bool mLockSnsInvite;

        SmallList<CellData> mDisplayData = new SmallList<CellData>();

        SmallList<CellData> mAllianceData = new SmallList<CellData>();

        SmallList<CellData> mNearbyFriendsData = new SmallList<CellData>();

        /// <summary>
        /// Never filled. It is shown as the nearby list when location is not activated, so the
        /// empty-list message appears.
        /// </summary>
        SmallList<CellData> mEmptyData = new SmallList<CellData>();

        InvitePage mCurrentPage;

        IIconLoader mRoleBGLoader;

        LobbyPageTweener mShowTween;

        /// <summary>
        /// The latest get_team_invite_code reply. Show clears it so an old code is not shared.
        /// </summary>
        SGetTeamInviteCode mInviteData;

        protected override void Awake()
        {
            mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f).Init();

            m_EnhancedScroller.Delegate = this;
            if(ClientData.Instance != null)
            {
                // The server toggle decides whether the SNS tab is visible. The review flag check
                // runs after it, so it hides the tab whatever the toggle says.
                bool _enable = ClientData.Instance.IsToggle(ServerToggleType.snsInvite.ToString(), true);
                m_SnsToggle.gameObject.SetActive(_enable);
            }
            if (ClientData.ReviewFlag) m_SnsToggle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds the share text from the stored invite-code reply and hands it to LineHelper. It
        /// does nothing without a successful reply or when the localized text is empty.
        /// </summary>
        void On_Sns_LineInviteBtn_Click()
        {
            if (mInviteData == null)
            {
                return;
            }

            if (mInviteData.IsSucceed==false)
            {
                return;
            }

            string _shareUrl = Localization.Get(mInviteData.localization, "{{url}}");

            if (string.IsNullOrEmpty(_shareUrl))
            {
                return;
            }

            // Each args entry replaces its {{key}} placeholder: with text "...{{url}}" and args
            // {url: X}, the result ends in X. Placeholders that have no matching key stay in the
            // text.
            if (mInviteData.args != null)
            {
                foreach (var data in mInviteData.args)
                {
                    string _targetStr = "{{" + data.Key + "}}";
                    _shareUrl = _shareUrl.Replace(_targetStr, data.Value);
                }
            }

            LineHelper.CheckAndSend(_shareUrl);
        }

        /// <summary>
        /// Stores the reply before opening the SNS page, so the Line button reads this reply.
        /// </summary>
        void Instance_Socket_GetTeamInviteCode(SGetTeamInviteCode _data)
        {
            mInviteData = _data;
            DisplaySnsPage();
        }

        /// <summary>
        /// Start subscribes to ClientData events without a null check, so ClientData.Instance must
        /// exist by now. OnDestroy undoes each subscription made here.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            mRoleBGLoader = new IconLoader(m_BackgroundImage, this, IconLoadPreAction.ToBlack);
            mMembersTeamInvitePanel = LobbyModal.Instance.MembersTeamInvitePanel;
            m_AllianceToggle.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_NearbyFriendsToggle.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_SnsToggle.onValueChanged.AddListener(MenuToggle_OnValueChanged);
            m_Buttons.SnsLineInvite.onClick.AddListener(On_Sns_LineInviteBtn_Click);
            m_InviteByIdButton.onClick.AddListener(InviteByIdButton_OnClick);
            m_InviteText.text = Localization.Get("介面文字/邀請");
            m_InputDefaultText.text = Localization.Get("介面文字/輸入ID邀請");
            m_AllianceText.text = Localization.Get("介面文字/同盟");
            m_NearbyFriendsText.text = Localization.Get("介面文字/附近玩家");

            m_Texts.SnsTip.text = Localization.Get("sns邀請/訊息1", "傳送網址邀請好友一起組隊");
            m_Texts.LineInvite.text = Localization.Get("介面文字/line邀請", "Line邀請");
            m_Texts.SnsPage.text = Localization.Get("介面文字/sns邀請", "SNS邀請");

            ClientData.Instance.Socket_InviteList += UpdateAllianceList;
            ClientData.Instance.Socket_NearbyFriends += UpdateNearbyList;
            ClientData.Instance.Socket_GetTeamInviteCode += Instance_Socket_GetTeamInviteCode;
            ClientData.Instance.Socket_InviteSuccess += ShowInviteSuccess;
            ClientData.Instance.Event_LocationUpdate += UpdateLocationText;
            TeamInfo.Event_NewMemberJoined += NewMemberJoined;
        }

        protected override void OnDestroy()
        {
            m_AllianceToggle.onValueChanged.RemoveListener(MenuToggle_OnValueChanged);
            m_NearbyFriendsToggle.onValueChanged.RemoveListener(MenuToggle_OnValueChanged);
            m_SnsToggle.onValueChanged.RemoveListener(MenuToggle_OnValueChanged);
            m_InviteByIdButton.onClick.RemoveListener(InviteByIdButton_OnClick);
            m_Buttons.SnsLineInvite.onClick.RemoveListener(On_Sns_LineInviteBtn_Click);
            ClearEvent();
        }

        /// <summary>
        /// ClientData.Instance may already be gone during teardown, hence the check. The static
        /// TeamInfo event is removed in either case.
        /// </summary>
        void ClearEvent()
        {
            if (ClientData.Instance != null)
            {
                ClientData.Instance.Socket_InviteSuccess -= ShowInviteSuccess;
                ClientData.Instance.Socket_InviteList -= UpdateAllianceList;
                ClientData.Instance.Socket_NearbyFriends -= UpdateNearbyList;
                ClientData.Instance.Event_LocationUpdate -= UpdateLocationText;
                ClientData.Instance.Socket_GetTeamInviteCode -= Instance_Socket_GetTeamInviteCode;
            }
            TeamInfo.Event_NewMemberJoined -= NewMemberJoined;
        }

        void InviteByIdButton_OnClick()
        {
            mEnteredUserId = m_UserIdInputField.text;
            SendMemberInvite(mEnteredUserId);
        }

        /// <summary>
        /// Marks the row invited before sending, so its button disables at once without waiting for
        /// the server. The flag is lost when the next server reply rebuilds the list.
        /// </summary>
        void CellInviteButton_OnClick(CellData _data)
        {
            _data.invited = true;
            m_EnhancedScroller.RefreshActiveCellViews();
            SendMemberInvite(_data.firendData.UId);
        }

        /// <summary>
        /// Null or empty IDs are dropped silently. The command is "member_invite " followed by the
        /// JSON of a CMemberInvite that holds the target ID.
        /// </summary>
        void SendMemberInvite(string _fuid)
        {
            if (string.IsNullOrEmpty(_fuid))
            {
                return;
            }

            CMemberInvite inviteData = new CMemberInvite();
            inviteData.fuid = _fuid;
            string cmd = "member_invite " + JsonTools.ToJson(inviteData);
            SendMemeberInviteCmd(cmd);
        }

        /// <summary>
        /// Shows the confirmation only for invites sent by ID, then clears the ID so a later
        /// success from a row invite does not repeat the dialog.
        /// </summary>
        void ShowInviteSuccess()
        {
            if (!string.IsNullOrEmpty(mEnteredUserId))
            {
                string _title = Localization.Get("介面文字/組隊競技");
                string _content = string.Format(Localization.Get("介面文字/已發出組隊邀請"), mEnteredUserId);
                mMembersTeamInvitePanel.Show(new object[] { false, _title, _content });
                mEnteredUserId = null;
            }
        }

        /// <summary>
        /// Loads the role's large head icon into the background and also gives the loader the
        /// default role's icon path.
        /// </summary>
        void UpdateDetail()
        {
            string path = AssetManUtility.GetRoleHeadIconBigPath(mRole.Name, mRole.Skin);
            string defaultPath = AssetManUtility.GetRoleHeadIconBigPath("default", "000");
            mRoleBGLoader.Load(path, defaultPath);
        }

        /// <summary>
        /// Reads the count of mDisplayData, so it must run after that list is filled. It re-enables
        /// the scroll rect that Hide disabled. The SNS tab has no case here, so the empty-list text
        /// keeps its previous wording.
        /// </summary>
        void RebuildData()
        {
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = true;
            }

            if (GetNumberOfCells(m_EnhancedScroller) > 0)
            {
                m_NoFriendDataText.gameObject.SetActive(false);
            }
            else
            {
                switch (mCurrentPage)
                {
                    case InvitePage.Alliance:
                        m_NoFriendDataText.text = Localization.Get("介面文字/沒人在線");
                        break;

                    case InvitePage.NearbyFriends:
                        m_NoFriendDataText.text = Localization.Get("介面文字/附近無玩家");
                        break;
                }
                m_NoFriendDataText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows a notice only when the user has turned location off; otherwise the text is
        /// cleared.
        /// </summary>
        void UpdateLocationText()
        {
            string _text = string.Empty;
            if (Location.isEnabledByUser == false)
            {
                _text = Localization.Get("介面文字/定位功能關");
            }
            m_LocationText.text = _text;
        }

        /// <summary>
        /// Rebuilds the alliance cache from scratch on every reply, which resets all invited flags.
        /// A null reply shows an empty list.
        /// </summary>
        void UpdateAllianceList(SInviteList _data)
        {
            mAllianceData.Clear();
            if (_data != null)
            {
                for (int i = 0; i < _data.friend.Length; i++)
                {
                    var tmpData = new CellData();
                    tmpData.invited = false;
                    tmpData.firendData = _data.friend[i];
                    mAllianceData.Add(tmpData);
                }
            }

            ChangeDisplayData(mAllianceData);
        }

        /// <summary>
        /// Works like the alliance update, but fills the nearby cache.
        /// </summary>
        void UpdateNearbyList(SNearbyFriends _data)
        {
            mNearbyFriendsData.Clear();
            if (_data != null)
            {
                for (int i = 0; i < _data.friend.Length; i++)
                {
                    var tmpData = new CellData();
                    tmpData.invited = false;
                    tmpData.firendData = _data.friend[i];
                    mNearbyFriendsData.Add(tmpData);
                }
            }
            ChangeDisplayData(mNearbyFriendsData);
        }

        /// <summary>
        /// Drops nearby entries whose UId has just joined the team. Matches are collected first
        /// because removing while looping forward by index would skip entries. Only the cache
        /// changes here; the shown list updates on the next ChangeDisplayData.
        /// </summary>
        void NewMemberJoined(List<string> _members)
        {
            List<CellData> removeStack = new List<CellData>();
            for (int i = 0; i < mNearbyFriendsData.Count; i++)
            {
                var cellData = mNearbyFriendsData[i];
                if (_members.Contains(cellData.firendData.UId))
                {
                    removeStack.Add(cellData);
                }
            }

            for (int i = 0; i < removeStack.Count; i++)
            {
                mNearbyFriendsData.Remove(removeStack[i]);
            }
        }

        /// <summary>
        /// Switches the view to the list, copies the references from the given cache into
        /// mDisplayData, then updates the empty-list text and reloads the scroller. Copying leaves
        /// the cache intact when mDisplayData is cleared on the next switch.
        /// </summary>
        void ChangeDisplayData(SmallList<CellData> _data)
        {
            m_SnsPanelGo.SetActive(false);
            m_ListInviteGo.SetActive(true);
            mDisplayData.Clear();

            for (int i = 0; i < _data.Count; i++)
            {
                mDisplayData.Add(_data[i]);
            }
            RebuildData();
            m_EnhancedScroller.ReloadData();
        }

        void DisplaySnsPage()
        {
            m_ListInviteGo.SetActive(false);
            m_SnsPanelGo.SetActive(true);
        }

        /// <summary>
        /// Acts only when a toggle turns on. Each tab either reuses its cache while its lock is
        /// set, or starts the lock coroutine and sends that tab's command; the reply event then
        /// fills the view.
        /// </summary>
        void MenuToggle_OnValueChanged(ToggleEx toggle, bool isOn)
        {
            if (isOn == false)
            {
                return;
            }

            if (toggle == m_AllianceToggle)
            {
                mCurrentPage = InvitePage.Alliance;
                if (mLockAllianceUpdate)
                {
                    ChangeDisplayData(mAllianceData);
                }
                else
                {
                    StartCoroutine(SetBoolTimeOut_co());
                    // Doubled braces are literal in string.Format, so this sends invite_list
                    // {"team_id":"<room id>"}.
                    string cmd = string.Format("invite_list {{\"team_id\":\"{0}\"}}", SingletonBase<TeamInfo>.Instance.TeamRoomID);
                    SendMemeberInviteCmd(cmd);
                }
            }
            else if (toggle == m_NearbyFriendsToggle)
            {
                mCurrentPage = InvitePage.NearbyFriends;
                // With location off, no request is sent and the empty list is shown.
                if (PlayerPrefsManager.LocationActivated == false)
                {
                    ChangeDisplayData(mEmptyData);
                }
                else
                {
                    if (mLockNearbyUpdate)
                    {
                        ChangeDisplayData(mNearbyFriendsData);
                    }
                    else
                    {
                        // The coroutine reads mCurrentPage, so the page must be set before it
                        // starts, as it is above.
                        StartCoroutine(SetBoolTimeOut_co());
                        SendMemeberInviteCmd("nearby_friends");
                    }
                }
            }
            else if (toggle == m_SnsToggle)
            {
                mCurrentPage = InvitePage.Sns;
                if (mLockSnsInvite)
                {
                    DisplaySnsPage();
                }
                else
                {
                    StartCoroutine(SetBoolTimeOut_co());
                    SendMemeberInviteCmd("get_team_invite_code");
                }
            }
        }

        /// <summary>
        /// Each command goes out behind the loading modal with a new timeout handler. The 10 passed
        /// here matches the lock length in SetBoolTimeOut_co.
        /// </summary>
        void SendMemeberInviteCmd(string _cmd)
        {
            UnityAction handler = new MemberInviteTimeoutHandler().TimeoutHandler;
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/取得資料"), 10f, handler);
            ClientData.Instance.WriteSocket(_cmd);
        }

        /// <summary>
        /// Reads mCurrentPage once before the 10-second wait, so the same lock that was set is
        /// cleared even if the tab changes in between.
        /// </summary>
        IEnumerator SetBoolTimeOut_co()
        {
            InvitePage _page = mCurrentPage;
            switch (_page)
            {
                case InvitePage.Alliance:
                    mLockAllianceUpdate = true;
                    break;

                case InvitePage.NearbyFriends:
                    mLockNearbyUpdate = true;
                    break;
                case InvitePage.Sns:
                    mLockSnsInvite = true;
                    break;
            }
            yield return new WaitForSeconds(10);

            switch (_page)
            {
                case InvitePage.Alliance:
                    mLockAllianceUpdate = false;
                    break;
                case InvitePage.NearbyFriends:
                    mLockNearbyUpdate = false;
                    break;
                case InvitePage.Sns:
                    mLockSnsInvite = false;
                    break;
            }
        }

        /// <summary>
        /// Requires args[0] to be a RoleData. Any exception, such as a missing or wrongly typed
        /// argument, is logged and the rest of the setup is skipped. The locks are cleared first so
        /// that selecting a tab sends a new request.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                mLockAllianceUpdate = false;
                mLockNearbyUpdate = false;
                mLockSnsInvite = false;

                mRole = (RoleData)args[0];
                mInviteData = null;
                mShowTween.Show();
                UpdateDetail();
                RebuildData();
                UpdateLocationText();
                // All toggles are turned off first so that setting the alliance toggle on is a
                // change from off to on, which is what MenuToggle_OnValueChanged reacts to.
                m_ToggleGroup.SetAllTogglesOff();
                m_AllianceToggle.isOn = true;
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        /// <summary>
        /// Disables scrolling while the panel is hidden; RebuildData turns it back on.
        /// </summary>
        public override void Hide()
        {
            if (m_EnhancedScroller.ScrollRect != null)
            {
                m_EnhancedScroller.ScrollRect.enabled = false;
            }
            mShowTween.Hide();
        }

        #region EnhancedScroller
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mDisplayData.Count;
        }

        /// <summary>
        /// Every row has the same fixed height of 180.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 180;
        }

        /// <summary>
        /// The scroller reuses cell views, so the row's data is set again on every call.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cell = scroller.GetCellView(m_CellPrefab) as MembersInviteCell;
            cell.UpdateData(mDisplayData[dataIndex]);
            return cell;
        }

        /// <summary>
        /// Subscribing here, once per created cell, rather than in GetCellView, which runs each
        /// time a row is filled, keeps a single handler on each cell.
        /// </summary>
        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(prefab).GetComponent<MembersInviteCell>();
            cell.CellInviteClicked += CellInviteButton_OnClick;
            return cell;
        }
        #endregion

        /// <summary>
        /// A new instance is made for each command. On timeout it hides the loading modal, shows an
        /// error message, and adds a confirm action that switches the lobby to the multiplayer
        /// page.
        /// </summary>
        class MemberInviteTimeoutHandler : ConnectionRetry.EventHandler
        {
            public void ConfirmHandler()
            {

            }

            public void TimeoutHandler()
            {
                LobbyModal.Instance.LoadingModal.Hide();

                string _title = string.Empty;
                string _content = Localization.Get("錯誤代碼/標題/C0019");

                LobbyModal.Instance.MembersTeamInvitePanel.Show(new object[] { false, _title, _content });
                LobbyModal.Instance.MembersTeamInvitePanel.Event_OnClickConfirm += () =>
                {
                    if (Ixvirex.Lobby.Instance != null)
                    {
                        Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, new object[0]);
                    }
                };
            }
        }
    }
}
