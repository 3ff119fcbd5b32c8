/*
 * Drives the mission hub page: four buttons open daily login, daily missions, achievements and
 * special missions, and three of them carry a badge count. Show asks the server for mission_list
 * at most once per 10 seconds. Each mission list update then runs CountCompletedMission, which
 * refreshes the badges and the lobby page notice and hands the smallest positive deadline to
 * ReserveRequest. ReserveRequest polls once a second and sends mission_list after that deadline,
 * so the reply leads back into CountCompletedMission and may reserve again. The REQUEST_COUNT_MAX
 * cap, reset by Show, ends that chain after five sends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Mission
{
    public sealed class MissionPanel : PanelEx
    {
        private const int REQUEST_COUNT_MAX = 5;

        /// <summary>
        /// Schedules one delayed mission_list request at a time on the panel's coroutine runner and
        /// counts how many it has sent.
        /// </summary>
        private class ReserveRequest
        {
            private int mRequestCount;
            private Coroutine mRequestCo;

            private MonoBehaviour mMono;

            public ReserveRequest(MonoBehaviour _mono)
            {
                mMono = _mono;
            }

            /// <summary>
            /// True once five sends have been made since the last ResetCount.
            /// </summary>
            public bool IsOutRequestCount()
            {
                return mRequestCount >= REQUEST_COUNT_MAX;
            }

            public void ResetCount()
            {
                mRequestCount = 0;
            }

            public void Reserve(DateTime _timeOfUtc)
            {
                // Stops any pending coroutine first, so only the newest deadline is waited on.
                CancleReserve();

                mRequestCo = mMono.StartCoroutine(Reserve_co(_timeOfUtc));
            }

            System.Collections.IEnumerator Reserve_co(DateTime _timeOfUtc)
            {
                // Checks once a second and fires only when the time is more than one second past
                // the deadline, so for a deadline T the request goes out at the first check after
                // T plus one second. After sending, it counts the request and clears its handle.
                while (true)
                {
                    TimeSpan span = _timeOfUtc - System.DateTime.UtcNow;
                    if (span.TotalSeconds < -1)
                    {
                        string cmdString = "mission_list";
                        mRequestCount++;
                        SocketRequestFactory.Create(SocketReqMode.Default, cmdString).Send();
                        break;
                    }

                    yield return new WaitForSeconds(1);
                }

                mRequestCo = null;
            }

            public void CancleReserve()
            {

                // Stops the running coroutine if one has been started.
                if (mMono != null && mRequestCo != null)
                {
                    mMono.StopCoroutine(mRequestCo);
                }
            }
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        // Daily login
        //------------------------------------------------------------
        [SerializeField]
        private Button m_DailyLoginButton;

        [SerializeField]
        private Text m_DailyLoginButtonText;

        [SerializeField]
        private Text m_DailyLoginButtonTip;

        [SerializeField]
        private GameObject m_DailyLoginLock;
        // Daily mission
        //------------------------------------------------------------
        [SerializeField]
        private Button m_DailyMissionButton;

        [SerializeField]
        private Text m_DailyMissionButtonText;

        [SerializeField]
        private Text m_DailyMissionButtonTip;


        [SerializeField]
        private GameObject m_DailyMissionIncompletedCountRoot;

        [SerializeField]
        private Text m_DailyMissionIncompletedCountText;

        // archivement
        //------------------------------------------------------------
        [SerializeField]
        private Button m_ArchivementButton;

        [SerializeField]
        private Text m_ArchivementButtonText;

        [SerializeField]
        private Text m_ArchivementButtonTip;


        [SerializeField]
        private GameObject m_ArchivementIncompletedCountRoot;

        [SerializeField]
        private Text m_ArchivementIncompletedCountText;

        // Special mission
        //------------------------------------------------------------
        [SerializeField]
        private Button m_SpecialMissionButton;

        [SerializeField]
        private Text m_SpecialMissionButtonText;

        [SerializeField]
        private Text m_SpecialMissionButtonTip;


        [SerializeField]
        private GameObject m_SpecialMissionIncompletedCountRoot;

        [SerializeField]
        private Text m_SpecialMissionIncompletedCountText;

        RectTransform mDailyMissionTrans;
        RectTransform mAttendanceTrans;
        RectTransform mArchivementTrans;
        RectTransform mSpecialMissionTrans;

        private LobbyPageTweener mShowTweener;

        private float mLastTriggerTime = 0; // 限制最多一次膿包發送 10 秒
        private ReserveRequest mReserveReq;

        protected override void Awake()
        {
            // Wires the buttons, builds the tweener and subscribes to the server events that
            // OnDestroy removes again. mReserveReq is created here, before the first
            // CountCompletedMission in Start uses it.
            base.Awake();

            m_DailyMissionButton.onClick.AddListener(OnClickDailyMission);
            m_DailyLoginButton.onClick.AddListener(OnClickAttendance);
            m_ArchivementButton.onClick.AddListener(OnClickArchivement);
            m_SpecialMissionButton.onClick.AddListener(OnClickSpecialMission);

            mDailyMissionTrans = m_DailyMissionButton.GetComponent<RectTransform>();
            mAttendanceTrans = m_DailyLoginButton.GetComponent<RectTransform>();
            mArchivementTrans = m_ArchivementButton.GetComponent<RectTransform>();
            mSpecialMissionTrans = m_SpecialMissionButton.GetComponent<RectTransform>();

            // The daily mission button tweens to a different Y than the other three buttons; the
            // panel fade is appended last, and Init runs after every tween is added.
            mShowTweener = new LobbyPageTweener(0.4f);
            mShowTweener.AddTweenPosY(mDailyMissionTrans, -694, -70, 0);
            mShowTweener.AddTweenPosY(mAttendanceTrans, -624, 0, 0.1f);
            mShowTweener.AddTweenPosY(mArchivementTrans, -624, 0, 0.12f);
            mShowTweener.AddTweenPosY(mSpecialMissionTrans, -624, 0, 0.15f);
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            mShowTweener.Init();

            ClientData.Instance.OnMissionListUpdated += OnMissionListUpdated;
            ClientData.Instance.Socket_GetDailyLoginReward += OnGetDailyLoginReward;
            ClientData.Instance.Event_ShowMissionRewards += OnGetMissionRewards;

            mReserveReq = new ReserveRequest(this);
        }

        protected override void Start()
        {
            // Badge counts are computed once here from whatever mission data is already cached,
            // before any update arrives. The daily login button is locked while the dailyCheckin
            // server toggle is off.
            base.Start();
            m_DailyLoginButtonText.text = Localization.Get("任務/介面訊息02");
            m_DailyLoginButtonTip.text = Localization.Get("任務/介面訊息03");

            m_DailyMissionButtonText.text = Localization.Get("任務/介面訊息04");
            m_DailyMissionButtonTip.text = Localization.Get("任務/介面訊息05");

            m_ArchivementButtonText.text = Localization.Get("任務/介面訊息06");
            m_ArchivementButtonTip.text = Localization.Get("任務/介面訊息07");

            m_SpecialMissionButtonText.text = Localization.Get("任務/介面訊息08");
            m_SpecialMissionButtonTip.text = Localization.Get("任務/介面訊息09");

            CountCompletedMission();

            var dailyCheckin = ClientData.Instance.IsToggle(ServerToggleType.dailyCheckin.ToString(), true);

            m_DailyLoginButton.interactable = dailyCheckin;
            m_DailyLoginLock.SetActive(!dailyCheckin);

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // RemoveAllListeners clears every listener on these buttons, not only the ones added
            // in Awake.
            m_ArchivementButton.onClick.RemoveAllListeners();
            m_DailyMissionButton.onClick.RemoveAllListeners();
            m_SpecialMissionButton.onClick.RemoveAllListeners();
            m_DailyLoginButton.onClick.RemoveAllListeners();

            ClientData.Instance.OnMissionListUpdated -= OnMissionListUpdated;
            ClientData.Instance.Socket_GetDailyLoginReward -= OnGetDailyLoginReward;
            ClientData.Instance.Event_ShowMissionRewards -= OnGetMissionRewards;
        }

        //--------------------
        // Button events
        //--------------------

        void OnMissionListUpdated()
        {
            // Each server mission list update recounts badges and reschedules the deadline
            // request, even while the panel is hidden.
            CountCompletedMission();
        }

        void OnGetDailyLoginReward(AttendanceData attData)
        {
            LobbyModal.Instance.DailyLoginRewardModal.Show(attData);
        }

        void OnGetMissionRewards(List<IRewardItem> _items)
        {
            LobbyModal.Instance.RewardItemsDialog.Show(_items);
        }

        void OnClickDailyMission()
        {
            GoogleAnalyticsHelper.LogEvent("任務選擇事件", "日常任務", null);
            // The list page gets both the Daily and Limit types, so both appear in the daily list.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Daily, MissionType.Limit);
            Ixvirex.Lobby.Instance.SetTitleText(Localization.Get("標題/日常任務"));
        }

        void OnClickAttendance()
        {
            GoogleAnalyticsHelper.LogEvent("任務選擇事件", "簽到", null);
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Attendance);
        }

        void OnClickArchivement()
        {
            GoogleAnalyticsHelper.LogEvent("任務選擇事件", "成就", null);
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Archivement);
            Ixvirex.Lobby.Instance.SetTitleText(Localization.Get("標題/成就"));
        }

        void OnClickSpecialMission()
        {
            GoogleAnalyticsHelper.LogEvent("任務選擇事件", "特殊任務", null);
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Special);
            Ixvirex.Lobby.Instance.SetTitleText(Localization.Get("標題/特殊任務"));
        }

        // IPanel
        //-------------------------------------------------
        public override void Show(params object[] args)
        {
            // Opening the page gives the deadline chain its full five requests again.
            mReserveReq.ResetCount();

            float time = Time.time;

            // The Time.time gap limits manual refreshes to one per 10 seconds. Because
            // mLastTriggerTime starts at 0, the first Show sends only after more than 10 seconds
            // of play time.
            if (time - mLastTriggerTime > 10)
            {
                mLastTriggerTime = time;

                string cmdString = "mission_list";
                SocketRequestFactory.Create(SocketReqMode.Default, cmdString).Send();
            }

            GoogleAnalyticsHelper.LogScreen("任務畫面", "");
            mShowTweener.Show();
            BeginnerGuideMain.Show(LobbyPage.Mission);
        }

        private void CountCompletedMission()
        {
            // daily
            int incompletedMissionCount = 0;
            // achivement
            int completedArchivementCount = 0;
            // special
            int incompletedSpecialMissionCount = 0;
            // Walks every table mission the server reports on; missions missing from ClientData
            // are ignored entirely.
            MissionData serverMissionData = null;

            MissionData minUntilMissionData = null;

            foreach (var onData in Data.Mission.rawData)
            {
                if (!ClientData.Instance.Missions.TryGetValue(onData.Value.Id, out serverMissionData))
                    continue;

                // Missions with 任務類型 4 add to the daily badge whenever they are NotComplete,
                // Progressing or Complete.
                if (onData.Value.任務類型 == 4)
                {
                    switch (serverMissionData.State)
                    {
                        case MissionState.NotComplete: //生肖未進行
                        case MissionState.Progressing://生肖進行中
                        case MissionState.Complete://生肖可以領取獎勵
                            {
                                incompletedMissionCount++;
                            }
                            break;
                    }
                }

                // The other counts include only Complete missions, the ones whose cells show the
                // claim button, grouped by MissionType.
                if (serverMissionData.State == MissionState.Complete)
                {
                    switch ((MissionType)onData.Value.任務類型)
                    {
                        case MissionType.Archivement:
                            completedArchivementCount++;
                            break;
                        case MissionType.Daily:
                            incompletedMissionCount++;
                            break;
                        case MissionType.Special:
                            incompletedSpecialMissionCount++;
                            break;
                    }
                }

                // Tracks the mission with the smallest positive Until. This is skipped once the
                // request cap is reached, so no further reservation is made.
                if (!mReserveReq.IsOutRequestCount() && serverMissionData.Until > 0)
                {
                    if (minUntilMissionData == null ||
                        serverMissionData.Until < minUntilMissionData.Until)
                    {
                        minUntilMissionData = serverMissionData;
                    }
                }
            }

            m_SpecialMissionIncompletedCountRoot.SetActive(incompletedSpecialMissionCount > 0);
            m_SpecialMissionIncompletedCountText.text = incompletedSpecialMissionCount.ToString();

            m_DailyMissionIncompletedCountRoot.SetActive(incompletedMissionCount > 0);
            m_DailyMissionIncompletedCountText.text = incompletedMissionCount.ToString();

            m_ArchivementIncompletedCountRoot.SetActive(completedArchivementCount > 0);
            m_ArchivementIncompletedCountText.text = completedArchivementCount.ToString();

            // The lobby's Mission page notice turns on when any count is above zero.
            bool notice =
                incompletedSpecialMissionCount > 0 ||
                incompletedMissionCount > 0 ||
                completedArchivementCount > 0;

            LobbyEventDispatcher.SetPageNotice(LobbyPage.Mission, notice);

            // Uses the same deadline conversion as the cell countdown. With no deadline, or once
            // the cap is reached, any pending request is cancelled.
            if (minUntilMissionData != null)
            {
                System.DateTime endTime = minUntilMissionData.CachedUntilDateTime
                    + ClientData.Instance.ServerTimeSpan;

                mReserveReq.Reserve(endTime);
            }
            else
            {
                mReserveReq.CancleReserve();
            }
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }
    }
}
