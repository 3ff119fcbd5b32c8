/*
 * Drives the lobby leaderboard screen. It has four pages: the world list, the friend list, the
 * reward table and a rules web page. A row of menu toggles picks the page, and each toggle's list
 * position equals a CurrentPageType value. Awake hooks up the toggles, the socket callbacks and
 * the dispatcher event, and builds the show/hide tween. Show either opens the page passed in its
 * arguments or switches the default toggle on, and OnToggleValueChanged then routes to one
 * Open*Page method, which hides the other panels. mIsDisplay gates the player-detail callbacks and
 * the show-my-info event, and opening a player's info page registers a callback that brings the
 * lobby back with the current page.
 */
using System.Collections.Generic;
using static Ixvirex.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Leaderboard
{
    public class LeaderboardMain : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;
        [SerializeField]
        private LeaderboardListPanel m_ListPanel = null;
        [SerializeField]
        private LeaderboardRewardPanel m_RewardPanel = null;
        [SerializeField]
        private CommonWebViewPage m_WebView = null;
        /// <summary>
        /// Order must follow CurrentPageType, because OnToggleValueChanged casts each toggle's list
        /// index to that enum; for example, the third toggle (index 2) opens the reward page.
        /// </summary>
        [SerializeField]
        private List<MenuToggleStyle1> m_MenuToggles = new List<MenuToggleStyle1>();
        [SerializeField]
        private MenuToggleStyle1 m_DefaultToggle = null;

        [SerializeField]
        private Text m_WorldRankButtonTitle = null;
        [SerializeField]
        private Text m_FriendRankButtonTitle = null;
        [SerializeField]
        private Text m_RewardButtonTittle = null;
        [SerializeField]
        private Text m_RuleButtonTitle = null;

        private const string RULE_PAGE_URL = "https://www.game-studio.example/ranking/charts-rules.html";

        /// <summary>
        /// Set in Show and cleared in Hide; the socket and event handlers return early while it is
        /// false, so detail responses arriving while this panel is hidden are left alone.
        /// </summary>
        private bool mIsDisplay = false;
        /// <summary>
        /// Passed to the lobby in Callback_ViewPlayer when returning from a player's info page.
        /// </summary>
        private CurrentPageType mCurrentPage = CurrentPageType.WorldLeaderboard;
        /// <summary>
        /// True only while Show forces the default toggle on, so OnToggleValueChanged can tell that
        /// programmatic open from a user click.
        /// </summary>
        private bool mIsOpeningDefaultPage = false;

        private LobbyPageTweener mShowTween = null;

        #region LifeCycle
        protected override void Awake()
        {
            //toggles
            for (int i = 0; i < m_MenuToggles.Count; i++)
            {
                m_MenuToggles[i].onValueChanged.AddListener(OnToggleValueChanged);
            }
            m_WorldRankButtonTitle.text = Localization.Get("lobby/排行榜/介面訊息02");
            m_FriendRankButtonTitle.text = Localization.Get("lobby/排行榜/介面訊息01");
            m_RewardButtonTittle.text = Localization.Get("介面文字/獎勵");
            m_RuleButtonTitle.text = Localization.Get("排行榜/排行規則");

            //DataHandler
            ClientData.Instance.Socket_PlayerDetailData += Socket_PlayerDetailData;
            ClientData.Instance.Socket_PlayerDetailDataFailed += Socket_PlayerDetailDataFailed;
            LeaderboardEventDispatcher.Event_ShowMyInfo += Event_ShowMyInfo;

            //Tweener
            mShowTween = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup).Init();
        }

        protected override void OnDestroy()
        {
            //Toggles
            for (int i = 0; i < m_MenuToggles.Count; i++)
            {
                m_MenuToggles[i].onValueChanged.RemoveListener(OnToggleValueChanged);
            }
            //DataHandler
            ClientData.Instance.Socket_PlayerDetailData -= Socket_PlayerDetailData;
            ClientData.Instance.Socket_PlayerDetailDataFailed -= Socket_PlayerDetailDataFailed;
            // Releases the shared rank model instance and the dispatcher's listeners along with
            // this panel.
            LeaderboardRankModel.DestroyInstance();
            LeaderboardEventDispatcher.RemoveAllListeners();
        }
        #endregion//LifeCycle

        #region Interface
        public override void Show(params object[] args)
        {
            mShowTween.Show();
            mIsDisplay = true;

            // args[0] must box an int or an int-based enum such as CurrentPageType, or the
            // unboxing cast throws. For example, Show(0) opens the world list in rollback mode,
            // keeping the current list data without a request. Show(1) only records the page.
            // Unknown values fall to the default case and open the world list.
            if (args != null && args.Length > 0)
            {
                mCurrentPage = (CurrentPageType)((int)args[0]);
                switch (mCurrentPage)
                {
                    case CurrentPageType.FriendLeaderboard:
                        break;

                    case CurrentPageType.WorldLeaderboard:
                    default:
                        OpenWorldLeaderboardPage(true);
                        break;
                }
            }
            else
            {
                // Setting isOn on a toggle that is already on changes nothing, so that case opens
                // the page directly. Otherwise turning the toggle on goes through
                // OnToggleValueChanged, where mIsOpeningDefaultPage makes it pass _isRollBack
                // false as well.
                if (m_DefaultToggle.isOn)
                {
                    OpenWorldLeaderboardPage();
                }
                else
                {
                    mIsOpeningDefaultPage = true;
                    m_DefaultToggle.isOn = true;
                    mIsOpeningDefaultPage = false;
                }
            }
        }

        public override void Hide()
        {
            m_WebView.Hide();
            mShowTween.Hide();
            mIsDisplay = false;
        }
        #endregion//Interface

        /// <summary>
        /// With _isRollBack true the model's page is not reset and nothing is requested. With false
        /// the model returns to its default page, and a ranking_list request goes out only when
        /// NeedRequireNewData reports it is needed. The list panel receives both flags so it knows
        /// whether new data is coming.
        /// </summary>
        private void OpenWorldLeaderboardPage(bool _isRollBack = false)
        {
            m_RewardPanel.Hide();
            m_WebView.Hide();
            mCurrentPage = CurrentPageType.WorldLeaderboard;

            if (!_isRollBack)
            {
                LeaderboardRankModel.Instance.SetDefaultPage();
            }

            bool isNeedReload = _isRollBack == false && LeaderboardRankModel.Instance.NeedRequireNewData();
            m_ListPanel.Show(isNeedReload, _isRollBack);

            if (isNeedReload)
            {
                LeaderboardSocketRequest.GetRankingList();
            }
        }

        private void OpenFriendLeaderboardPage()
        {
            m_RewardPanel.Hide();
            m_WebView.Hide();
            mCurrentPage = CurrentPageType.FriendLeaderboard;
        }

        private void OpenRewardPage()
        {
            m_ListPanel.Hide();
            m_WebView.Hide();
            mCurrentPage = CurrentPageType.Reward;
            m_RewardPanel.Show();
        }

        private void OpenRulePage()
        {
            m_ListPanel.Hide();
            m_RewardPanel.Hide();
            // Appends the IETF language tag for the stored localization setting as the lang query
            // parameter, so the rules page opens in the player's language.
            string url = string.Format("{0}?lang={1}", RULE_PAGE_URL, _String.IETF_LanguageTag(PlayerPrefsManager.Localization.Value));
            m_WebView.Show(url);
            mCurrentPage = CurrentPageType.Rules;
        }

        /// <summary>
        /// Only the toggle turning on acts; the off event from the previously selected toggle
        /// returns here. A toggle missing from m_MenuToggles gives index -1, which matches no case.
        /// </summary>
        private void OnToggleValueChanged(ToggleEx _toggle, bool _isOn)
        {
            if (_isOn == false)
            {
                return;
            }
            int index = m_MenuToggles.IndexOf(_toggle as MenuToggleStyle1);
            switch ((CurrentPageType)index)
            {
                case CurrentPageType.WorldLeaderboard:
                    // Toggle switches keep current list data rather than forcing a reload,
                    // except when Show opens the default page through the toggle.
                    OpenWorldLeaderboardPage(!mIsOpeningDefaultPage);
                    break;

                case CurrentPageType.FriendLeaderboard:
                    OpenFriendLeaderboardPage();
                    break;

                case CurrentPageType.Reward:
                    OpenRewardPage();
                    break;

                case CurrentPageType.Rules:
                    OpenRulePage();
                    break;
            }
        }

        /// <summary>
        /// Used as the return callback of the player info page: it switches the lobby to the
        /// community ranking page and passes mCurrentPage back with it.
        /// </summary>
        private void Callback_ViewPlayer()
        {
            if (Ixvirex.Lobby.Instance != null)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CommunityRanking, mCurrentPage);
            }
        }

        /// <summary>
        /// Opens the player info page for the local player with null data and sends no server
        /// request; ignored while the panel is hidden.
        /// </summary>
        private void Event_ShowMyInfo()
        {
            if (mIsDisplay == false)
            {
                return;
            }

            System.Action callback = delegate ()
            {
                Callback_ViewPlayer();
            };
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo, null, callback);
        }

        #region SocketCallback
        /// <summary>
        /// Handles a player-detail reply: it closes the loading modal and opens the player info
        /// page with the received data, plus a callback that returns here.
        /// </summary>
        private void Socket_PlayerDetailData(ClientData.PlayerDetailData _playerData)
        {
            if (mIsDisplay == false)
            {
                return;
            }
            LobbyModal.Instance.LoadingModal.Hide();

            System.Action callback = delegate ()
            {
                Callback_ViewPlayer();
            };
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.PlayerInfo, _playerData, callback);
        }

        /// <summary>
        /// A failed detail request only closes the loading modal; the page stays where it is.
        /// </summary>
        private void Socket_PlayerDetailDataFailed()
        {
            if (mIsDisplay == false)
            {
                return;
            }
            LobbyModal.Instance.LoadingModal.Hide();
        }
        #endregion

        /// <summary>
        /// Values double as indices into m_MenuToggles and as the int read from Show's first
        /// argument.
        /// </summary>
        private enum CurrentPageType
        {
            WorldLeaderboard = 0,
            FriendLeaderboard = 1,
            Reward = 2,
            Rules = 3,
        }
    }
}
