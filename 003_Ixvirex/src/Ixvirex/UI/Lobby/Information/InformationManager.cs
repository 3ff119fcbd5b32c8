/*
 * Runs the lobby information panel: a rank summary, a shared reward card, a free-chest countdown
 * card, a featured mission card and a banner web view. Awake wires the buttons, subscribes to
 * tutorial, IAP and client events, works out the bill-double and IAP mission state, and either
 * builds a paused slide-in sequence or snaps the widgets to their final positions. Start shows the
 * panel, which reads ClientData to fill every card, then plays the intro. The flags set while
 * filling the cards (IsShowBillDoubleUI, IsShowIapMissionUI, CanGetFreeChest, mShowMission,
 * UpdateAppRewardType) decide where each click handler navigates. OnDestroy undoes the
 * subscriptions made in Awake.
 */
namespace Ixvirex.UI.Lobby.Information
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DG.Tweening;
    using System.Text;
    using System.Collections;
    using Ixvirex.UI.Lobby.Mission;
    using Ixvirex.UI.Lobby.Mission.DailyMission;
    using System.Collections.Generic;
    using Ixvirex.UI.Lobby.Store;
    using System;
    using Assets.Script.UI.Lobby;
    using Ixvirex.Iap;
    using Lobby = Ixvirex.Lobby;

    public class InformationManager : PanelEx
    {
        /// <summary>
        /// JSON payload for the update_app_reward socket request; version carries the running app
        /// version string.
        /// </summary>
        [System.Serializable]
        public class UpdateAppRewardData
        {
            public string version;
        }
        /// <summary>
        /// Mode of the mission card's update prompt. Hide lets normal mission selection run,
        /// GetReward makes the card claim the update reward, and GotoGP makes it open a download
        /// link.
        /// </summary>
        private enum UpdateAppRewardStatus
        {
            Hide = 0,
            GetReward = 1,
            GotoGP = 2
        }

        /// <summary>
        /// Final anchored X positions used when the intro is skipped; BannerLocalX is also the
        /// banner's tween target, so both paths end at the same place.
        /// </summary>
        private const float RightGroupX = -340f;
        private const float BannerLocalX = -276f;

        /// <summary>
        /// Countdown to the next free chest. Update advances it each frame, and its interval event
        /// is OnFreeCDFinish.
        /// </summary>
        private SimpleTimer mFreeCDTimer;
        /// <summary>
        /// Seconds left on the chest countdown, decreased in Update and shown through
        /// freeUntilText.
        /// </summary>
        private double freeCdTime;
        private string freeUntilText;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Text m_MyRankGroupTitle;
        [SerializeField]
        private Text m_MyRank;
        [SerializeField]
        private GameObject m_NextRankObject;
        [SerializeField]
        private Text m_NextRankTitle;
        [SerializeField]
        private RawImageEx m_MyRankIcon;
        [SerializeField]
        private Text m_NextRankRequireScore;
        [SerializeField]
        private Image m_MyRankBackground;
        [SerializeField]
        private Texture2D[] m_RankGroupTextures = new Texture2D[0];

        [SerializeField]
        private Button m_RankGroupButton;
        [SerializeField]
        private Text m_RankNotOpenText;

        [SerializeField]
        private DailyLoginRewardCellView m_DailyLoginRewardCell;
        [SerializeField]
        private ScriptableObject m_BorderAnim;
        [SerializeField]
        private Button m_DailyLoginRewardButton;
        [SerializeField]
        private Text m_DailyLoginRewardTitle;
        [SerializeField]
        private Text m_DailyLoginRewardSubTitle;


        [SerializeField]
        private Button m_FreeChestButton;
        [SerializeField]
        private Text m_FreeChestTitle;
        [SerializeField]
        private Text m_FreeChestStatusText;
        [SerializeField]
        private FreeChestCell m_FreeChestCell;

        [SerializeField]
        private Button m_MissionListButton;
        [SerializeField]
        private DailyMissionCell m_DailyMissionCell;

        [SerializeField]
        private VerticalLayoutGroup m_RightGroup;

        [SerializeField]
        private CommonWebViewPage m_BannerWebView;
        [SerializeField]
        private Button m_WebViewButton;
        [SerializeField]
        private Canvas m_WebViewCanvas;
        [SerializeField]
        private CanvasGroup m_BannerCanvasGroup;
        [SerializeField]
        private GameObject m_WhiteImageFlickerPrefab;

        /// <summary>
        /// Intro sequence. It is built only when IsAlreadyTween was false during Awake, so in later
        /// instances it stays null.
        /// </summary>
        private Sequence mShowTweener;

        LobbyPageTweener mPageTweener;


        /// <summary>
        /// Reward card modes. In OnClickDailyLoginButton, IsShowBillDoubleUI is checked first, then
        /// IsShowIapMissionUI, and otherwise the attendance page opens.
        /// </summary>
        bool IsShowBillDoubleUI;
        bool IsShowIapMissionUI;
        bool mHasIapMission;
        MissionData mIapMissionData;

        /// <summary>
        /// Static, so it is shared by every instance: once any panel has played the intro, later
        /// panels start in their final layout.
        /// </summary>
        private static bool IsAlreadyTween = false;
        /// <summary>
        /// Set by CheckFreeChestTime. When true a click claims the chest directly; when false a
        /// click opens the store's chest category.
        /// </summary>
        bool CanGetFreeChest;
        /// <summary>
        /// Mission featured on the mission card, chosen by MissionSelectRule and kept across calls;
        /// while null, the mission button does nothing unless an update prompt is active.
        /// </summary>
        MissionData mShowMission;

        List<MissionData> mIapMissionList;
        UpdateAppRewardStatus UpdateAppRewardType;
        public InformationManager()
        {
            mIapMissionList = new List<MissionData>();
        }
        /// <summary>
        /// Bill-double and IAP mission state are evaluated here so that CheckDailyReward already
        /// sees them when Start calls Show.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            CheckBillStatus();
            CheckIapMissionStatus();

            if (null != m_RankGroupButton)
            {
                m_RankGroupButton.onClick.AddListener(OnClickRankButton);
            }
            if (null != m_DailyLoginRewardButton)
            {
                m_DailyLoginRewardButton.onClick.AddListener(OnClickDailyLoginButton);
            }
            if (null != m_FreeChestButton)
            {
                m_FreeChestButton.onClick.AddListener(OnClickFreeChestButton);
            }
            if (null != m_MissionListButton)
            {
                m_MissionListButton.onClick.AddListener(OnClickMissionListButton);
            }
            if (null !=m_WebViewButton)
            {
                m_WebViewButton.onClick.AddListener(OnCloseWebView);
                m_WebViewButton.gameObject.SetActive(false);
            }

            mFreeCDTimer = new SimpleTimer();
            mFreeCDTimer.SetIntervalEvent(OnFreeCDFinish);

            freeUntilText = Localization.Get("大廳介面/寶箱剩餘時間", "還剩{0}可領取");
            m_FreeChestTitle.text = Localization.Get("大廳介面/免費寶箱領取", "免費寶箱領取");


            // The login-reward handler is added only while the tutorial is unfinished; OnDestroy
            // removes it regardless, and removing a handler that was never added does nothing in
            // C#.
            if(!TutorialSwitch.IsTutorialCompleted())
            {
                TutorialEventDispatcher.Event_ReceivedDailyLoginReward += OnReceivedDailyLoginReward;
            }


            // Joined tweens run in parallel, and every duration and delay is divided by 1.5: the
            // buttons slide over about 0.133 s with staggered delays of about 0.067, 0.117 and
            // 0.167 s. The banner fade lasts a full second, so the sequence finishes, and the
            // flicker starts, after about 1 s.
            if (!InformationManager.IsAlreadyTween)
            {
                mShowTweener = DOTween.Sequence();
                mShowTweener.Append(m_RankGroupButton.GetComponent<RectTransform>().DOLocalMoveX(-1020f, 0.2f / 1.5f));
                mShowTweener.Join(m_BannerCanvasGroup.DOFade(1f, 1f));
                mShowTweener.Join(m_BannerCanvasGroup.GetComponent<RectTransform>().DOLocalMoveX(BannerLocalX, 0.5f / 1.5f));
                mShowTweener.Join(m_DailyLoginRewardButton.GetComponent<RectTransform>().DOLocalMoveX(-680f, 0.2f / 1.5f).SetDelay(0.1f / 1.5f));
                mShowTweener.Join(m_FreeChestButton.GetComponent<RectTransform>().DOLocalMoveX(-680f, 0.2f / 1.5f).SetDelay(0.175f / 1.5f));
                mShowTweener.Join(m_MissionListButton.GetComponent<RectTransform>().DOLocalMoveX(-680f, 0.2f / 1.5f).SetDelay(0.25f / 1.5f));
                mShowTweener.OnComplete(OnDoFlickerEffect);


                // Kept paused until DoSomeTween, so the slide-in starts only after the panel has
                // faded in.
                mShowTweener.Pause();
            }
            else
            {
                // Panels created after the intro has been played skip the animation by placing the
                // right group and banner at their final X with full opacity.
                RectTransform _rightGroupRect = m_RightGroup.transform.GetComponent<RectTransform>();
                _rightGroupRect.anchoredPosition = new Vector2(RightGroupX, _rightGroupRect.anchoredPosition.y);
                m_BannerCanvasGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(BannerLocalX, m_BannerCanvasGroup.GetComponent<RectTransform>().anchoredPosition.y);
                m_BannerCanvasGroup.alpha = 1;

            }

            // Fades the whole page in and out over 0.2 s for Show and Hide.
            mPageTweener = LobbyPageTweener.CreateAlphaOnlyTweener(this.m_Canvas,
                                                                    this.m_CanvasGroup,
                                                                    _tweenTime: 0.2f);

            mPageTweener.Init();

            // These three subscriptions are removed again in OnDestroy.
            IapUtility.OnRefreshed += IapUtility_OnRefreshed;

            ClientData.Instance.Socket_JoinTeamByCode += Event_Socket_JoinTeamByCode;

            ClientData.Instance.OnMissionListUpdated += OnMissionListUpdated;


        }

        protected override void Start()
        {
            base.Start();
            StartCoroutine(StartCo());
        }

        /// <summary>
        /// Show runs first so the content is filled in; the 0.2 s wait matches the page fade before
        /// the intro plays.
        /// </summary>
        private IEnumerator StartCo()
        {
            Show();
            yield return new WaitForSeconds(0.2f);
            DoSomeTween();

        }

        /// <summary>
        /// Runs only while the countdown is active. The text shows the whole seconds left, so 125.7
        /// displays as 125, passed through GetNormalizedTimeText.
        /// </summary>
        private void Update()
        {
            if (mFreeCDTimer.IsActive)
            {
                mFreeCDTimer.AddTime(Time.deltaTime);
                freeCdTime -= Time.deltaTime;
                m_FreeChestStatusText.text = string.Format(freeUntilText, Utility.GetNormalizedTimeText((int)freeCdTime));
            }
        }

        /// <summary>
        /// The layout group is disabled so it stops positioning its children and leaves the tweened
        /// positions alone.
        /// </summary>
        private void DoSomeTween()
        {

            if (!InformationManager.IsAlreadyTween)
            {
                m_RightGroup.enabled = false;

                mShowTweener.Play();
                InformationManager.IsAlreadyTween = true;
            }
        }

        /// <summary>
        /// Adds one flicker to each of the three buttons, starting 0, 0.5 and 1 s apart so they
        /// play in turn from top to bottom.
        /// </summary>
        private void OnDoFlickerEffect()
        {
            WhiteImageFlicker obj1 = Instantiate(m_WhiteImageFlickerPrefab).GetComponent<WhiteImageFlicker>();
            WhiteImageFlicker obj2 = Instantiate(m_WhiteImageFlickerPrefab).GetComponent<WhiteImageFlicker>();
            WhiteImageFlicker obj3 = Instantiate(m_WhiteImageFlickerPrefab).GetComponent<WhiteImageFlicker>();
            if (null != obj1)
            {
                obj1.Initiate(m_DailyLoginRewardButton.transform);
                obj1.StartEffect(0f);

                obj2.Initiate(m_FreeChestButton.transform);
                obj2.StartEffect(0.5f);

                obj3.Initiate(m_MissionListButton.transform);
                obj3.StartEffect(1f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (null != m_RankGroupButton)
            {
                m_RankGroupButton.onClick.RemoveAllListeners();
            }
            if (null != m_DailyLoginRewardButton)
            {
                m_DailyLoginRewardButton.onClick.RemoveAllListeners();
            }
            if (null != m_FreeChestButton)
            {
                m_FreeChestButton.onClick.RemoveAllListeners();
            }
            if (null != m_MissionListButton)
            {
                m_MissionListButton.onClick.RemoveAllListeners();
            }
            if (null != m_WebViewButton)
            {
                m_WebViewButton.onClick.RemoveAllListeners();
            }

            TutorialEventDispatcher.Event_ReceivedDailyLoginReward -= OnReceivedDailyLoginReward;

            mShowTweener.Kill(false);
            mShowTweener = null;

            IapUtility.OnRefreshed -= IapUtility_OnRefreshed;

            ClientData.Instance.Socket_JoinTeamByCode -= Event_Socket_JoinTeamByCode;

            ClientData.Instance.OnMissionListUpdated -= OnMissionListUpdated;
        }


        /// <summary>
        /// With ReviewFlag set, the panel is hidden instead and nothing is refreshed.
        /// </summary>
        public override void Show(params object[] args)
        {
            if (ClientData.ReviewFlag)
            {
                Hide();
            }
            else
            {
                if (mPageTweener != null)
                {
                    mPageTweener.Show();
                }
                RefreshDetail();
            }
        }

        /// <summary>
        /// An open web view is closed along with the panel, which restores the lobby back button
        /// and removes the global back listener.
        /// </summary>
        public override void Hide()
        {
            if (mPageTweener != null)
            {
                mPageTweener.Hide();
            }

            if (m_WebViewCanvas.enabled)
            {
                OnCloseWebView();
            }
        }

        /// <summary>
        /// Mission "59827" in the Disable state clears IsBillDoublePrizeOnce, and any state below
        /// Complete sets it. Complete or later, or a missing mission, leaves the flag as it was.
        /// </summary>
        void CheckBillStatus()
        {
            MissionData m;
            if (ClientData.Instance.Missions.TryGetValue("59827", out m))
            {
                if(m.State == MissionState.Disable)
                {
                    ClientData.Instance.IsBillDoublePrizeOnce = false;
                }
                else if(m.State < MissionState.Complete)
                {
                    ClientData.Instance.IsBillDoublePrizeOnce = true;
                }
            }
        }

        /// <summary>
        /// Picks the first IAP mission that is neither Disable nor at GotReward or later. If none
        /// qualifies, mIapMissionData is left as the last mission looked at, and mHasIapMission
        /// is false.
        /// </summary>
        void CheckIapMissionStatus()
        {
            // The list is rebuilt from the mission table on every call, so mission updates are
            // picked up.
            mIapMissionList = GetIapMissionList();

            if(mIapMissionList == null)
            {
                Debug.LogWarning("IapMissionList is null");
                return;
            }

            // Reset before the scan, so a true value from an earlier call cannot outlive a change
            // in the missions.
            mHasIapMission = false;
            for(int i = 0; i < mIapMissionList.Count; i++)
            {
                mIapMissionData = mIapMissionList[i];
                Debug.LogFormat("mission:{0} , state:{1} , isShow ={2}", mIapMissionData.Id, mIapMissionData.State, IsShowIapMissionUI);
                if (mIapMissionData.State == MissionState.Disable)
                {
                    mHasIapMission = false;
                }
                else if(mIapMissionData.State < MissionState.GotReward)
                {
                    mHasIapMission = true;
                    break;
                }
            }
            if (mIapMissionData != null)
            {
                Debug.LogWarningFormat("mission:{0} , state:{1} , isShow ={2}", mIapMissionData.Id, mIapMissionData.State, IsShowIapMissionUI);
            }
        }

        /// <summary>
        /// Refreshes the rank block, the reward card, the chest card and the mission card, each
        /// from the current ClientData.
        /// </summary>
        private void RefreshDetail()
        {
            SetRankInfo(ClientData.Instance.MySimpleRankData);
            CheckDailyReward();
            CheckFreeChestTime();
            MissionSelectRule();
        }

        public void SetRankInfo(LobbySimpleRankData _rankData)
        {
            if (_rankData == null)
            {
                return;
            }
            // Groups 1 to 5 choose a background colour; other values leave the colour unchanged.
            var rankGroup = (int)_rankData.RankGroup;
            switch (rankGroup)
            {
                case 1:
                    m_MyRankBackground.color = new Color(0f, 0.5490196f, 0f);
                    break;
                case 2:
                    m_MyRankBackground.color = new Color(0f, 0.5490196f, 0.7058824f);
                    break;
                case 3:
                    m_MyRankBackground.color = new Color(1f, 0.627451f, 0f);
                    break;
                case 4:
                    m_MyRankBackground.color = new Color(0.627451f, 0f, 0f);
                    break;
                case 5:
                    m_MyRankBackground.color = new Color(0.7058824f, 0f, 0.627451f);
                    break;
                default:
                    break;
            }
            // The texture index is zero-based, so group 1 uses element 0 and the array needs at
            // least rankGroup entries.
            m_MyRankIcon.texture = m_RankGroupTextures[rankGroup - 1];
            // A rank of 0 or less shows "---" in place of a number.
            var rankString = _rankData.Rank > 0 ? _rankData.Rank.ToString() : "---";
            m_MyRank.text = string.Format(Localization.Get("大廳介面/排行榜名次"), rankString);
            m_MyRankGroupTitle.text = Localization.GetFormat("大廳介面/排行榜/{0}", rankGroup);

            m_NextRankTitle.text = Localization.Get("介面文字/結算文字提示2");
            // For example, NextRankScore 1500 and Score 1320 give 180 points still needed; zero or
            // less shows the localized alternative text.
            var requireScore = Tools.ToInt32(_rankData.NextRankScore) - Tools.ToInt32(_rankData.Score);
            m_NextRankRequireScore.text = (requireScore > 0) ? requireScore.ToString() : Localization.Get("介面文字/結算文字提示3");

			// Only groups above 2 switch between the next-rank block and the not-open text based
			// on IsOpening; groups 1 and 2 leave both as they were.
			if (rankGroup > 2)
			{
				if (_rankData.IsOpening)
				{
					m_RankNotOpenText.enabled = false;
					m_NextRankObject.SetActive(true);
				}
				else
				{
					m_NextRankObject.SetActive(false);
					m_RankNotOpenText.enabled = true;
					m_RankNotOpenText.text = Localization.Get("排行榜/未開放");
				}
			}
        }

        /// <summary>
        /// Priority order: an available check-in, then bill double, then an open IAP mission, then
        /// a preview of tomorrow's attendance reward. IsShowIapMissionUI is cleared first and set
        /// again only by SetIapMissionUI.
        /// </summary>
        private void CheckDailyReward()
        {
            IsShowIapMissionUI = false;
            if (ClientData.Instance.ChekInAvailable)
            {
                IsShowBillDoubleUI = false;
                SetDailyLoginUI(ClientData.Instance.TodayLoginIndex);
                if (null != m_BorderAnim)
                {
                    m_DailyLoginRewardCell.AddBorderAnim(m_BorderAnim);
                }
                m_DailyLoginRewardCell.SetAsTodayPick(true);
                m_DailyLoginRewardTitle.text = Localization.Get("大廳介面/每日登入獎勵", "每日登入獎勵");
                m_DailyLoginRewardSubTitle.text = Localization.Get("大廳介面/點擊領取", "點擊領取");
            }
            else if(ClientData.Instance.IsBillDoublePrizeOnce)
            {
                SetBillDoubleUI();
            }
            else if(mHasIapMission)
            {
                SetIapMissionUI();
            }
            else
            {
                IsShowBillDoubleUI = false;
                // Index plus one previews the next day; SetDailyLoginUI wraps back to the first
                // day when this runs past the end.
                SetDailyLoginUI(ClientData.Instance.TodayLoginIndex + 1);
                m_DailyLoginRewardCell.SetAsTodayPick(false);
                m_DailyLoginRewardTitle.text = Localization.Get("大廳介面/明日登入獎勵", "明日登入獎勵");
                m_DailyLoginRewardSubTitle.text = Localization.Get("大廳介面/查看簽到", "點擊查看簽到獎勵");
            }
        }

        /// <summary>
        /// _index is zero-based while Attendances is keyed by one-based day. With 7 entries, index
        /// 7 gives 8 &gt; 7, so it wraps to 0 and shows day 1, while index 6 shows day 7. A missing
        /// day leaves the cell unchanged.
        /// </summary>
        private void SetDailyLoginUI(int _index)
        {
            if (_index + 1 > ClientData.Instance.Attendances.Count)
            {
                _index = 0;
            }
            var day = _index + 1;
            if (ClientData.Instance.Attendances.ContainsKey(day))
            {
                var data = ClientData.Instance.Attendances[day];
                if (null != m_DailyLoginRewardCell)
                {
                    m_DailyLoginRewardCell.Init(this);
                    m_DailyLoginRewardCell.SetAttendanceData(_index, data);
                    m_DailyLoginRewardCell.RefreshForLobby();
                }
            }
        }

        /// <summary>
        /// Shows the bill-double offer with a fixed icon; clicks then lead to the IAP page.
        /// </summary>
        private void SetBillDoubleUI()
        {
            IsShowBillDoubleUI = true;
            m_DailyLoginRewardTitle.text = Localization.Get("大廳介面/首儲雙倍標題", "首儲雙倍返還");
            m_DailyLoginRewardSubTitle.text = Localization.Get("大廳介面/首儲雙倍副標", "首儲領雙倍鑽石");
            if (null != m_DailyLoginRewardCell)
            {
                m_DailyLoginRewardCell.Init(this);
                m_DailyLoginRewardCell.SetIconPath("pic/mission/mission_36");
                m_DailyLoginRewardCell.RefreshForLobby();
            }
        }

        /// <summary>
        /// Uses mIapMissionData picked by CheckIapMissionStatus. A Complete mission gets the border
        /// animation and the today highlight; any other state is shown plain.
        /// </summary>
        void SetIapMissionUI()
        {
            IsShowIapMissionUI = true;
            m_DailyLoginRewardTitle.text = Localization.Get("任務名稱/" + mIapMissionData.Detail.Id);
            m_DailyLoginRewardSubTitle.text = Localization.Get("任務tip/" + mIapMissionData.Detail.Id);
            if (null != m_DailyLoginRewardCell)
            {
                m_DailyLoginRewardCell.Init(this);
                m_DailyLoginRewardCell.SetIconPath(string.Format("pic/mission/{0}", mIapMissionData.Detail.ICON圖號));
                m_DailyLoginRewardCell.RefreshForLobby();
            }
            if (mIapMissionData.State == MissionState.Complete)
            {
                if (null != m_BorderAnim)
                {
                    m_DailyLoginRewardCell.AddBorderAnim(m_BorderAnim);
                }
                m_DailyLoginRewardCell.SetAsTodayPick(true);
            }
            else
            {
                m_DailyLoginRewardCell.SetAsTodayPick(false);
            }
        }



        /// <summary>
        /// The replaced back action returns to the main lobby page instead of the ranking page's
        /// default.
        /// </summary>
        private void OnClickRankButton()
        {
            Lobby.Instance.SwitchPage(LobbyPage.CommunityRanking);
            Action backAction = () =>
            {
                Lobby.Instance.SwitchPage(LobbyPage.Main);
            };
            Lobby.Instance.ReplacePageBackAction(LobbyPage.CommunityRanking, backAction);
        }

        /// <summary>
        /// The branches follow the mode chosen in CheckDailyReward. An IAP mission below Complete
        /// runs its goto action, while a Complete one opens the achievement list where the reward
        /// is claimed.
        /// </summary>
        private void OnClickDailyLoginButton()
        {
            if(IsShowBillDoubleUI)
            {
                Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
                Action backAction = () =>
                {
                    Lobby.Instance.SwitchPage(LobbyPage.Main);
                };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.Iap, backAction);
            }
            else if(IsShowIapMissionUI)
            {
                if (mIapMissionData.State < MissionState.Complete)
                {
                    MissionCommonMethod.GotoAction(mIapMissionData.Detail.前往類型);
                    Action action = () =>
                    {
                        Lobby.Instance.SwitchPage(LobbyPage.Main);
                    };
                    Lobby.Instance.ReplacePageBackAction(LobbyPage.Iap, action);
                }
                else
                {
                    Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Archivement);
                    Lobby.Instance.SetTitleText(Localization.Get("標題/成就"));
                    Action backAction = () =>
                    {
                        Lobby.Instance.SwitchPage(LobbyPage.Main);
                    };
                    Lobby.Instance.ReplacePageBackAction(LobbyPage.MissionList, backAction);
                }
            }
            else
            {
                Lobby.Instance.SwitchPage(LobbyPage.Attendance);
                Action backAction = () =>
                {
                    Lobby.Instance.SwitchPage(LobbyPage.Main);
                };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.Attendance, backAction);
            }
        }

        /// <summary>
        /// When claimable, the chest is requested and CheckFreeChestTime is attached to the refresh
        /// event; it removes itself at the end of its run, so it handles one refresh only.
        /// </summary>
        private void OnClickFreeChestButton()
        {

            if (CanGetFreeChest)
            {
                StoreModel.GetFreeChest();
                ClientData.Instance.Event_OnRefreshFreeChestStatus += CheckFreeChestTime;
            }
            else
            {              
                Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, Ixvirex.StoreCategory.Chests);
                Action backAction = () =>
                {
                    Lobby.Instance.SwitchPage(LobbyPage.Main);
                };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.StoreMallItem, backAction);
            }
        }

        /// <summary>
        /// Only the first entry of FreeChestCD is read because of the break. A time in the past
        /// marks the chest claimable; otherwise the countdown starts with the remaining seconds,
        /// e.g. cd 1000 and now 940 give 60 s. A null or empty dictionary changes nothing.
        /// </summary>
        private void CheckFreeChestTime()
        {
           
            if (ClientData.Instance.FreeChestCD != null && ClientData.Instance.FreeChestCD.Count > 0)
            {
                foreach (KeyValuePair<string, double> pair in ClientData.Instance.FreeChestCD)
                {
                    var cd = pair.Value;
                    if (ClientData.Instance.NowUnixTime - cd > 0)
                    {
                        m_FreeChestStatusText.text = Localization.Get("大廳介面/領寶箱", "點擊至商城領取!"); 
                        m_FreeChestStatusText.color = Color.white;
                        m_FreeChestCell.SetBordeAnim(true);
                        CanGetFreeChest = true;
                    }
                    else
                    {
                        freeCdTime = (float)(cd - ClientData.Instance.NowUnixTime);
                        mFreeCDTimer.SetIntervalTime((float)freeCdTime);
                        mFreeCDTimer.Initial();

                        m_FreeChestStatusText.color = new Color(255 / 255f, 180 / 255f, 0 / 255f);
                        m_FreeChestCell.SetBordeAnim(false);

                        CanGetFreeChest = false;

                    }
                    break;
                }              
            }

            // This also runs on refreshes not started by a click, where removing an absent handler
            // has no effect.
            if (ClientData.Instance.Event_OnRefreshFreeChestStatus != null)
            {
                ClientData.Instance.Event_OnRefreshFreeChestStatus -= CheckFreeChestTime;
            }
        }

        /// <summary>
        /// Changes only the text and colour; CanGetFreeChest keeps its value until
        /// CheckFreeChestTime runs again.
        /// </summary>
        private void OnFreeCDFinish()
        {
            m_FreeChestStatusText.text = Localization.Get("大廳介面/領寶箱", "點擊至商城領取!");
            m_FreeChestStatusText.color = Color.white;
        }

        /// <summary>
        /// Claiming the login reward can change which reward card mode wins, so the flags are
        /// worked out again before the redraw.
        /// </summary>
        private void OnReceivedDailyLoginReward()
        {
            CheckBillStatus();
            CheckIapMissionStatus();
            RefreshDetail();
        }

        /// <summary>
        /// Shows the banner page on its own canvas, hides the lobby back button and routes the
        /// global back action to OnCloseWebView, which undoes every one of these steps.
        /// </summary>
        public void OpenWebView(string _url)
        {
            m_WebViewCanvas.enabled = true;
            m_WebViewButton.gameObject.SetActive(true);
            m_BannerWebView.Show(_url, false);
            Lobby.Instance.BackButtonVisible = false;
            GlobalBack.AddListener(OnCloseWebView);
        }

        /// <summary>
        /// Reached from the overlay button, the global back action, Hide and a team join by code.
        /// </summary>
        private void OnCloseWebView()
        {
            m_WebViewCanvas.enabled = false;
            m_BannerWebView.Hide();
            m_WebViewButton.gameObject.SetActive(false);
            Lobby.Instance.BackButtonVisible = true;
            GlobalBack.RemoveListener(OnCloseWebView);
        }

        /// <summary>
        /// A team join by code closes any open web view.
        /// </summary>
        private void Event_Socket_JoinTeamByCode()
        {
            if (m_WebViewCanvas.enabled)
            {
                OnCloseWebView();
            }
        }


        /// <summary>
        /// Updates only the IAP mission choice; the reward card is redrawn on the next
        /// RefreshDetail.
        /// </summary>
        private void OnMissionListUpdated()
        {
            CheckIapMissionStatus();
        }




        /// <summary>
        /// Refreshes the pay items if IAP is ready and initializes it otherwise; the purchase
        /// itself happens in IapUtility_OnRefreshed after a successful refresh.
        /// </summary>
        public void StartDirectPurchase()
        {
            if (IapUtility.Inited)
            {
                IapUtility.IapController.RefreshPayItems();
            }
            else
            {
                IapUtility.Initialize();
            }
        }

        /// <summary>
        /// Buys the fixed product id only when the refresh succeeded and the lobby is on page 0.
        /// </summary>
        private void IapUtility_OnRefreshed(bool _isOk)
        {
            if (_isOk && Lobby.Instance.currentPage == 0)
            {
                string PID = "gunsrushm_android_diamonds_0_10800_null_110001";

                Debug.LogWarningFormat("DirBtn OnClick!   PID = {0}", PID);
                IapUtility.BuyProduct(PID);
                return;
            }
        }

        /// <summary>
        /// While the app_update_reward toggle is on and an update prompt applies, the mission card
        /// is kept for that prompt. Otherwise the first Complete mission of types 2 and 3 is
        /// featured.
        /// </summary>
        private void MissionSelectRule()
        {
            if (ClientData.Instance.IsToggle("app_update_reward", false))
            {
                CheckUpdateRewardStatus();
                if (UpdateAppRewardType != UpdateAppRewardStatus.Hide)
                {
                    return;
                }
            }

            HashSet<int> mCurTypeSet = new HashSet<int>() { 2, 3 };
            List<MissionListPanel.CellData> mCurList = MissionModel.GetMissionList(mCurTypeSet);
            foreach (var item in mCurList)
            {
                if (item.Detail.State == MissionState.Complete)
                {
                    mShowMission = item.Detail;
                    m_DailyMissionCell.SetMission(item.Detail);
                    return;
                }
            }

            // Second pass over types 4 and 1. The first completed mission wins. Otherwise the
            // first one in NotComplete or Progressing is featured, and missions at GotReward are skipped.
            HashSet<int> mTodayTypeSet = new HashSet<int>() { 4, 1 };
            // Next come types 4 and 1. The first Complete mission wins; otherwise the first
            // NotComplete or Progressing mission is featured, and GotReward missions are skipped.
            List<MissionListPanel.CellData> mNowList = MissionModel.GetMissionList(mTodayTypeSet);
            // With nothing to show, mShowMission keeps its earlier value and the card is not
            // updated.
            if (mNowList.Count == 0)
            {
                return;
            }

            bool _isComplete = false;
            foreach (var item in mNowList)
            {
                if (item.Detail.State == MissionState.Complete)
                {
                    mShowMission = item.Detail;
                    _isComplete = true;
                    break;
                }
                else if (item.Detail.State == MissionState.NotComplete
                    || item.Detail.State == MissionState.Progressing)
                {
                    mShowMission = item.Detail;
                    break;
                }
                else if (item.Detail.State == MissionState.GotReward)
                {
                    continue;
                }
            }

            // When nothing is complete and the first mission is type 4 with Until at most 300 s
            // away, that mission is featured instead; for example, 240 s left qualifies.
            if (!_isComplete && mNowList[0].Detail.Detail.任務類型 == 4 && mNowList[0].Detail.Until - ClientData.Instance.NowUnixTime <= 300)
            {
                mShowMission = mNowList[0].Detail;
            }

            // mShowMission is not cleared at the start, so an earlier choice can survive this
            // pass; the first mission is only the fallback when none was ever set.
            if (mShowMission == null)
            {
                mShowMission = mNowList[0].Detail;
            }

            m_DailyMissionCell.SetMission(mShowMission);
        }

        /// <summary>
        /// Code 1 offers the reward when the last rewarded version, read from PlayerPrefs, is lower
        /// than the current one. Code 3 shows the update notice at most once per 86400 s. A null
        /// info or any other code leaves UpdateAppRewardType unchanged.
        /// </summary>
        private void CheckUpdateRewardStatus()
        {
            if (ClientData.Instance.AppVerifyInfo != null)
            {
                VersionVerify.VerifyInfo info = ClientData.Instance.AppVerifyInfo;
                if (info.Code == 1)
                {
                    string lastRewardVersion = PlayerPrefs.GetString("GET_REWARD_LAST_VERSION");
                    bool isCanGetReward = this.GetVersionNumber(lastRewardVersion) < this.GetVersionNumber(Platform.getAppVersion());
                    if (isCanGetReward)
                    {
                        m_DailyMissionCell.ShowGetUpdateRewardUI();
                        UpdateAppRewardType = UpdateAppRewardStatus.GetReward;
                    }
                    else
                    {
                        UpdateAppRewardType = UpdateAppRewardStatus.Hide;
                    }
                }
                else if (info.Code == 3)
                {
                    // The last notice time is stored as a float in PlayerPrefs and written back
                    // whenever the notice is shown.
                    double nowTime = PlayerPrefs.GetFloat("LAST_TIME_NOTICE_UPDATE");
                    if (ClientData.Instance.NowUnixTime - nowTime > 24 * 60 * 60)
                    {
                        m_DailyMissionCell.ShowNoticeUpdateUI();
                        UpdateAppRewardType = UpdateAppRewardStatus.GotoGP;
                        PlayerPrefs.SetFloat("LAST_TIME_NOTICE_UPDATE", (float)ClientData.Instance.NowUnixTime);
                    }
                    else
                    {
                        UpdateAppRewardType = UpdateAppRewardStatus.Hide;
                    }
                }
            }
        }

        /// <summary>
        /// Drops everything from the last dot onward and parses the rest, so "1.2.3" becomes 1.2.
        /// Null or empty gives 0, so with no stored version any current version above 0 qualifies
        /// for the reward.
        /// </summary>
        private float GetVersionNumber(string _version)
        {
            if (!string.IsNullOrEmpty(_version))
            {
                int last = _version.LastIndexOf('.');
                string versionCode = _version.Substring(0, last);
                return Tools.ToSingle(versionCode);
            }
            return 0.0f;
        }

        /// <summary>
        /// An empty code and "E0280" are both handled as success: the version is stored so the
        /// reward is not offered again, and the mission card is chosen again. The handler removes
        /// itself after any reply.
        /// </summary>
        void Event_Result_UpdateAppReward(string _errorCode)
        {
            if (_errorCode == "E0280" || string.IsNullOrEmpty(_errorCode))
            {
                PlayerPrefs.SetString("GET_REWARD_LAST_VERSION", Platform.getAppVersion());
                MissionSelectRule();
            }
            ClientData.Instance.Socket_UpdateAppReward -= Event_Result_UpdateAppReward;
        }

        /// <summary>
        /// An active update prompt takes priority over the featured mission. GetReward subscribes
        /// the result handler before sending the request; GotoGP opens the store link for store
        /// installs and the APK link otherwise.
        /// </summary>
        private void OnClickMissionListButton()
        {
            if (ClientData.Instance.AppVerifyInfo != null && UpdateAppRewardType != UpdateAppRewardStatus.Hide)
            {
                switch (UpdateAppRewardType)
                {
                    case UpdateAppRewardStatus.GetReward:
                        {
                            ClientData.Instance.Socket_UpdateAppReward += Event_Result_UpdateAppReward;
                            UpdateAppRewardData data = new UpdateAppRewardData();
                            data.version = Platform.getAppVersion();
                            string dataJson = JsonTools.ToJson(data);
                            string str = $"update_app_reward {dataJson}";
                            SocketRequestFactory.Create(SocketReqMode.Default, str).Send();
                        }
                        break;
                    case UpdateAppRewardStatus.GotoGP:
                        {
                            bool isFromStore = Platform.isAppDownloadFromStore();
                            if (isFromStore)
                            {
                                Application.OpenURL(ClientData.Instance.AppVerifyInfo.GooglePlayUrl);
                            }
                            else
                            {
                                Application.OpenURL(ClientData.Instance.AppVerifyInfo.ApkUrl);
                            }

                        }
                        break;
                }
            }
            else
            {
                // Otherwise the featured mission's type chooses the list: Archivement, Special, or
                // the combined daily and limited list for every other type.
                if (mShowMission == null)
                    return;

                MissionType mission = (MissionType)mShowMission.Detail.任務類型;
                switch (mission)
                {
                    case MissionType.Archivement:
                        Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Archivement);
                        Lobby.Instance.SetTitleText(Localization.Get("標題/成就"));
                        break;
                    case MissionType.Special:
                        Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Special);
                        Lobby.Instance.SetTitleText(Localization.Get("標題/特殊任務"));
                        break;
                    default:
                        Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Daily, MissionType.Limit);
                        Lobby.Instance.SetTitleText(Localization.Get("標題/日常任務"));
                        break;
                }
                Action backAction = () =>
                {
                    Lobby.Instance.SwitchPage(LobbyPage.Main);
                };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.MissionList, backAction);
            }

        }

        /// <summary>
        /// Collects, in mission-table order, type 2 missions whose second condition is 14, 17, 40
        /// or 47 and which exist in the player's mission dictionary.
        /// </summary>
        private List<MissionData> GetIapMissionList()
        {
            var _missionsDic = ClientData.Instance.Missions;

            List<MissionData> iapMissionList = new List<MissionData>();
            foreach (Data_Mission mission in Data.Mission.rawData.Values)
            {
                if (mission.任務類型 != 2)
                {
                    continue;
                }
                if (mission.任務判定條件2 != "14" && mission.任務判定條件2 != "17" && mission.任務判定條件2 != "40" && mission.任務判定條件2 != "47")
                {
                    continue;
                }
                if (!_missionsDic.ContainsKey(mission.Id))
                    continue;

                MissionData tempM = _missionsDic[mission.Id];
                iapMissionList.Add(tempM);
            }

            return iapMissionList;
        }

    }
}
