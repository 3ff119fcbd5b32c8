/*
 * Scoreboard that acts in two modes. During the match it is a popup toggled by the stage timer,
 * and PlayerKD stat events refresh single rows while it is open. When the server's final result
 * event arrives, FinalHandle_co starts the win/lose/tie animation. In parallel it switches to the
 * final layout, fills every team panel and its result badge, waits for the animation, fades the
 * board in, shows any level-up, and then runs the back-to-lobby and initial-data requests. Players
 * are grouped into teams through a static cache shared between panel instances. The confirm button
 * then runs the reward screen and routes to the next lobby page.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Ixvirex.UI;
using Ixvirex.UI.Game;
using Ixvirex.UI.Game.Assault;
using Ixvirex.UI.LevelUp;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class ResultPanel : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private TeamResultPanel[] m_TeamResultPanels;

        [SerializeField]
        private Images m_Images;

        [SerializeField]
        private Button m_TouchToCloseBtn;

        [SerializeField]
        private Button m_ConfirmButton;

        [SerializeField]
        private AgainButtonTimer m_AgainButton;

        [SerializeField]
        private Button m_BackToLobbyButton;
        
        [SerializeField]
        private RewardUI m_RewardUI;

        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        private GameOverPerformance m_GameOverAni;

        /// <summary>
        /// Whether the popup is open. Full refreshes when opening and single-row updates both check
        /// it.
        /// </summary>
        private bool mPopupShow;

        /// <summary>
        /// Values match the -1/0/1 result codes in SFinal.TeamResultUnit.result, which
        /// FinalHandle_co casts directly.
        /// </summary>
        public enum GameResult
        {
            Loss = -1,
            Tie = 0,
            Win = 1,
        }

        [System.Serializable]
        private class Images
        {
            public Image FinalBg;
            public Image PopupBg;
        }

        [System.Serializable]
        private class Texts
        {
            public Text Mode;
            public Text Confirm;
            public Text BackToLobby;
        }

        /// <summary>
        /// Static, so the team grouping survives the panel being recreated; it is rebuilt when empty
        /// or when a player with stats is missing from it, so ClearKdCache must be called before a
        /// new match or stale teams are shown.
        /// </summary>
        private static Dictionary<int, List<PlayerKD>> mCachedKdData;

        /// <summary>
        /// Room region 0 counts as a custom (practice) game. This picks the mode text prefix and,
        /// in FinalMode, shows back-to-lobby plus the retry countdown instead of the confirm
        /// button.
        /// </summary>
        private bool mIsCustomGame;
        /// <summary>
        /// Set in FinalHandle_co from the result of the panel flagged as the local player's team.
        /// </summary>
        private GameResult mGameResult;

        /// <summary>
        /// Several of these sources are singletons or static events that outlive this panel, so
        /// each subscription has a matching removal in OnDestroy. The panel ends in popup layout
        /// and hidden.
        /// </summary>
        private void Awake()
        {
            m_CanvasGroup.SetActiveWithAlpha(false);
            m_ConfirmButton.onClick.AddListener(OnConfirmBtnClick);
            m_TouchToCloseBtn.onClick.AddListener(OnTouchToCloseBtnClick);
            m_BackToLobbyButton.onClick.AddListener(OnBackToLobbyBtnClick);

            m_AgainButton.Event_OnClick += OnAgainBtnClick;
            StageTimer.Event_OnClick += OnSwitchPopupBtnClick;

            ClientData.Instance.Event_Final += OnFinal;
            ClientData.Instance.Socket_TeamInvite += OnTeamInvite;

            PlayerKD.Event_SetKD += OnRefreshData;

            mIsCustomGame = ClientData.Instance.GameRoom.Region == 0;
            {
                m_Texts.Confirm.text = Localization.Get("介面文字/確認");
                string i18nKey = mIsCustomGame ? "練習模式/{0}" : "戰鬥模式/{0}";
                // The game mode enum is passed as its integer value to fill the {0} of the
                // localisation key.
                m_Texts.Mode.text = Localization.GetFormat(i18nKey, (int)ClientData.Instance.GameRoom.GameMode);
                m_Texts.BackToLobby.text = Localization.Get("介面文字/返回大廳", "back to lobby");
            }

            PopupMode();
        }

        private void OnDestroy()
        {
            m_ConfirmButton.onClick.RemoveListener(OnConfirmBtnClick);
            m_TouchToCloseBtn.onClick.RemoveListener(OnTouchToCloseBtnClick);
            m_BackToLobbyButton.onClick.RemoveListener(OnBackToLobbyBtnClick);

            m_AgainButton.Event_OnClick -= OnAgainBtnClick;
            StageTimer.Event_OnClick -= OnSwitchPopupBtnClick;

            ClientData.Instance.Event_Final -= OnFinal;
            ClientData.Instance.Socket_TeamInvite -= OnTeamInvite;

            PlayerKD.Event_SetKD -= OnRefreshData;
        }

        /// <summary>
        /// Rebuilds rows only when opening, so the popup shows current stats without refreshing
        /// while it is closed.
        /// </summary>
        private void OnSwitchPopupBtnClick()
        {
            mPopupShow = !mPopupShow;
            if (mPopupShow) {
                Refresh(false);
            }
            m_CanvasGroup.SetActiveWithAlpha(mPopupShow);
        }

        public void ShowPopupInfo()
        {
            mPopupShow = true;
            Refresh(false);

            m_CanvasGroup.SetActiveWithAlpha(mPopupShow);
        }

        public void HidePopupInfo()
        {
            mPopupShow = false;
            m_CanvasGroup.SetActiveWithAlpha(mPopupShow);
        }
        
        /// <summary>
        /// Searches every team panel for the row whose LastRid equals the updated player and
        /// refreshes only that row. A player without a row yet is ignored until the next full
        /// Refresh.
        /// </summary>
        private void OnRefreshData(PlayerKD _kdData)
        {
            if (mPopupShow) {
                PlayerResultCell updateCell = null;
                for (int i = 0; i < m_TeamResultPanels.Length; ++i) {
                    PlayerResultCell cell = m_TeamResultPanels[i].GetSinglePlayerCell(_kdData.Rid);
                    if (cell != null) {
                        updateCell = cell;
                        break;
                    }
                }
                if (updateCell != null) {
                    updateCell.RefreshData(_kdData);
                }
            }
        }

        private void OnFinal(SFinal _f)
        {
            StartCoroutine(FinalHandle_co(_f));
        }

        /// <summary>
        /// The animation coroutine is started first, so it plays while the table is built
        /// underneath. The null yields spread the layout work over several frames. Team results are
        /// paired with panels by index, and panels beyond the result array keep no badge. Waiting
        /// on a null coroutine only waits one frame.
        /// </summary>
        private IEnumerator FinalHandle_co(SFinal _f)
        {
            // 獲取結算動畫
            Coroutine gameOverAniCo = GetGameOverAniCo(_f);
            
            yield return null;
            FinalMode(_f);

            yield return null;
            Refresh(true);

            yield return null;
            if (_f != null) 
            {
                for (int i = 0; i < m_TeamResultPanels.Length; ++i) 
                {
                    if (_f.teamResult != null && i < _f.teamResult.Length) 
                    {
                        SFinal.TeamResultUnit result = _f.teamResult[i];
                        TeamResultPanel aResult = m_TeamResultPanels[i];
                        aResult.SetData(result);
                        if (aResult.IsMyTeam) 
                        {
                            mGameResult = (GameResult)result.result;
                        }

                        yield return null;
                    }
                }
            }
        
            yield return gameOverAniCo;
            
            // 由於CanvasGroup.blockRaycasts的原因，動畫要在節算表出來之後才播
            m_CanvasGroup.SetActiveWithAlpha(true);
            m_CanvasGroup.alpha = 0.0f;
            m_CanvasGroup.DOFade(1.0f, 0.5f);

            yield return null;
            if (ClientData.Instance.LevelUP != null) {
                LevelUpMain.Create(ClientData.Instance.LevelUP);
            }

            yield return null;
            // Waits until both lobby handshake requests have been answered.
            yield return StartCoroutine(BackToLobbyHandle_co());
        }
        
        /// <summary>
        /// Uses the result entry whose team equals CharacterStatus.MyTeam to pick the animation,
        /// each running for 3 seconds. An unknown result code gives no animation. If no entry
        /// matches the local team, a custom exception with the current stack trace is reported and
        /// null is returned, so the caller only waits one frame.
        /// </summary>
        private Coroutine GetGameOverAniCo(SFinal _f)
        {
            // Without team result data there is no animation to pick.
            if (_f.teamResult == null)
            {
                return null;
            }
            for (int i = 0; i < _f.teamResult.Length; ++i) 
            {
                SFinal.TeamResultUnit myResult = _f.teamResult[i];
                if (myResult.team != CharacterStatus.MyTeam)
                {
                    continue;
                }

                switch (myResult.result) 
                {
                    case -1: // lose
                        return StartCoroutine(m_GameOverAni.PlayFailed_co(3f));
                    case 1: // win
                        return StartCoroutine(m_GameOverAni.PlayVictory_co(3f));
                    case 0: // tie
                        return StartCoroutine(m_GameOverAni.PlayTie_co(3f));
                    default:
                        return null;
                }
            }

            string fabricTitle  = "get game over ani error";
            string fabricReason = "找不到對應的隊伍資料";
            string stackTrace   = StackTraceUtility.ExtractStackTrace();
            FabricReport.RecordCustomException(fabricTitle, fabricReason, stackTrace);

            return null;
        }

        /// <summary>
        /// Each wait is registered before its request is sent, so a fast reply is not missed. The
        /// two commands run strictly in order. backToLobby has a 3-second timeout, and
        /// get_player_initial_data is sent only after it finishes. RequestBase.HideUI runs after
        /// each wait.
        /// </summary>
        private IEnumerator BackToLobbyHandle_co()
        {
            // 發送回大廳指令
            {
                ClientData.WaitUnit w = ClientData.Instance.WaitCommand("backToLobby");
                {
                    string cmdString = "backToLobby";
                    SocketRequestFactory.Create(SocketReqMode.Important, cmdString)
                        .SetTimeout(3.0f)
                        .Send();
                }
                yield return w.Wait();
            }
            RequestBase.HideUI();

            // 發送初始化指命
            {
                ClientData.WaitUnit w = ClientData.Instance.WaitCommand("get_player_initial_data");
                {
                    string cmdString = "get_player_initial_data";
                    SocketRequestFactory.Create(SocketReqMode.Important, cmdString).Send();
                }
                yield return w.Wait();
            }
            RequestBase.HideUI();
        }

        /// <summary>
        /// The team grouping is rebuilt from GameKD only when the cache is missing, empty or lacks
        /// a current player. Otherwise the cached lists are reused. If the local player has no KD
        /// entry, no panel is touched. Panel i shows team i + 1, so panel 0 shows team 1, and a
        /// panel whose team has no list keeps its old rows. IsMyTeam is set before
        /// UpdatePlayerResult because row colours depend on it.
        /// </summary>
        private void Refresh(bool _isFinal)
        {
            // 分隊伍
            if (mCachedKdData == null || mCachedKdData.Count == 0 || HasUncachedPlayer()) {
                mCachedKdData = new Dictionary<int, List<PlayerKD>>();
                foreach (KeyValuePair<int, PlayerKD> pair in ClientData.Instance.GameKD) {
                    if (RidManager.IsNoOne(pair.Key)) 
                    {
                        continue;
                    }

                    int team = pair.Value.RoleData.Team;

                    List<PlayerKD> list;
                    if (!mCachedKdData.TryGetValue(team, out list))
                    {
                        List<PlayerKD> l = new List<PlayerKD>();
                        mCachedKdData[team] = l;
                        list = l;
                    }

                    list.Add(pair.Value);
                }
            }

            PlayerKD playerInfo = null;
            if (!ClientData.Instance.GameKD.TryGetValue(ClientData.Instance.GameRoom.Rid, out playerInfo)) {
                return;
            }
            int myTeam = playerInfo.RoleData.Team;

            for (int i = 0; i < m_TeamResultPanels.Length; ++i) {
                TeamResultPanel aResult = m_TeamResultPanels[i];

                List<PlayerKD> list;
                if (!mCachedKdData.TryGetValue(i + 1, out list)) {
                    continue;
                }

                aResult.IsMyTeam = (i + 1) == myTeam;
                aResult.UpdatePlayerResult(list, _isFinal);
            }
        }

        /// <summary>
        /// Returns true when any real player's current team has no cached list or that list lacks
        /// their rid, which also covers a player who changed team. It needs a non-null cache, which
        /// the short-circuit in Refresh guarantees.
        /// </summary>
        private static bool HasUncachedPlayer()
        {
            foreach (KeyValuePair<int, PlayerKD> pair in ClientData.Instance.GameKD) {
                if (RidManager.IsNoOne(pair.Key)) {
                    continue;
                }
                List<PlayerKD> list;
                int rid = pair.Value.Rid;
                if (!mCachedKdData.TryGetValue(pair.Value.RoleData.Team, out list) || !list.Exists(k => k.Rid == rid)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The reward flow is started through Undead rather than on this component.
        /// </summary>
        private void OnConfirmBtnClick()
        {
            Undead.StartCo(WaitForReward_co());
        }

        /// <summary>
        /// Returns early without hiding anything when the final data, its reward or its updated
        /// flag is missing. Otherwise it hides the board, waits for the reward screen and routes on
        /// its result. TryAgain rejoins through the retry setup. WeaponUp opens weapon selection
        /// for the first role in the local player's role list. Every other result goes to the main
        /// lobby.
        /// </summary>
        private IEnumerator WaitForReward_co()
        {
            {
                // 設定下次切場景時將執行Unload Unuse Assets動作.
                SceneSwitch.UnloadAssetNextSwitch();
            }

            if (ClientData.Instance.Final == null || ClientData.Instance.Final.reward == null || !((ISDataUpdated)ClientData.Instance.Final.reward).Updated) 
            {
                yield break;
            }

            // hide result panel
            m_CanvasGroup.SetActiveWithAlpha(false);

            yield return m_RewardUI.Show(ClientData.Instance.Final);

            switch (m_RewardUI.Result)
            {
                case RewardUI.ResulType.TryAgain:
                    OnAgainBtnClick();
                    break;

                case RewardUI.ResulType.WeaponUp:
                    var gr = ClientData.Instance.GameRoom;
                    var roleKey = gr.RoleInfo[gr.Rid].RoleList[0];
                    var role = ClientData.Instance.Roles[roleKey];
                    SceneSwitch.BackToLobby(LobbyPage.MembersWeaponSelect, role);
                    break;

                case RewardUI.ResulType.None:
                case RewardUI.ResulType.BackLobby:
                default:
                    OnBackToLobbyBtnClick();
                    break;
            }
        }

        private void OnTouchToCloseBtnClick()
        {
            OnSwitchPopupBtnClick();
        }

        /// <summary>
        /// Cancels the rating dialog and returns to role selection with a retry setup for the same
        /// mode. It does not create a new team, and the custom-game flag comes from the final
        /// data's region.
        /// </summary>
        private void OnAgainBtnClick()
        {
            ClientData.Instance.CancelShowRatingDialog();
            var gc = new BattleMemberPanelSetting();
            {
                gc.Mode = ClientData.Instance.GameRoom.GameMode;
                gc.NeedCreateTeam = false;
                gc.IsRetryGame = true;
                gc.IsCustomGame = ClientData.Instance.Final.region == 0;
            }
            SceneSwitch.BackToLobby(LobbyPage.GameSelectRole, gc);
        }

        private void OnBackToLobbyBtnClick()
        {
            SceneSwitch.BackToLobby(LobbyPage.Main);
        }

        /// <summary>
        /// In-match layout: popup background, tap-to-close, no confirm, back-to-lobby or retry
        /// controls, and no team result badges.
        /// </summary>
        private void PopupMode()
        {
            m_Images.PopupBg.enabled = true;
            m_Images.FinalBg.enabled = false;

            m_ConfirmButton.gameObject.SetActive(false);
            m_Texts.Mode.gameObject.SetActive(false);

            m_TouchToCloseBtn.gameObject.SetActive(true);
            m_BackToLobbyButton.gameObject.SetActive(false);

            m_AgainButton.Hide();

            for (int i = 0; i < m_TeamResultPanels.Length; ++i) {
                m_TeamResultPanels[i].PopupMode();
            }
        }

        /// <summary>
        /// The retry countdown subtracts the time since the final packet arrived from the server's
        /// remaining party time, clamped at zero. For example, 30 seconds remaining received 4
        /// seconds ago gives 26. If more time than that has passed, 0 is passed and the timer text
        /// is hidden.
        /// </summary>
        private void FinalMode(SFinal _f)
        {
            m_Images.PopupBg.enabled = false;
            m_Images.FinalBg.enabled = true;

            m_ConfirmButton.gameObject.SetActive(!mIsCustomGame);
            m_Texts.Mode.gameObject.SetActive(true);
            m_TouchToCloseBtn.gameObject.SetActive(false);
            m_BackToLobbyButton.gameObject.SetActive(mIsCustomGame);

            if (mIsCustomGame) {
                m_AgainButton.Show();

                float delta = Time.time - _f.ReceivedTime;
                float remainTime = Mathf.Max((_f.partyRemainTime - delta), 0.0f);
                m_AgainButton.StartCountDown(remainTime);    
            }
            else {
                m_AgainButton.Hide();
            }
        }

        /// <summary>
        /// Any team invite that arrives while this panel exists is refused at once in the
        /// background.
        /// </summary>
        private void OnTeamInvite(STeamInvite _data)
        {
            // 拒絕其他邀請
            SocketRequestFactory.Create(SocketReqMode.Background, "team_refuse").Send();
        }

        /// <summary>
        /// Empties the shared cache instead of discarding it, so the next Refresh sees Count 0 and
        /// regroups from scratch.
        /// </summary>
        public static void ClearKdCache()
        {
            if (mCachedKdData != null) {
                mCachedKdData.Clear();
            }
        }
    }
}
