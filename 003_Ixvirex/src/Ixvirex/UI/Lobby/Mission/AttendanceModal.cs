/*
 * Shows the daily login reward dialog. Awake builds one reward cell per attendance entry and
 * highlights today's cell. Start opens the dialog one second later if the server toggle and the
 * check-in flag allow it. A tap plays today's cell's got animation. When that animation ends, the
 * dialog hides and, if check-in is still available, sends the daily check-in socket request and
 * raises Event_RequestSent. The reward list root is active only while the dialog is shown.
 */
namespace Ixvirex.UI.Lobby.Mission
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AttendanceModal : FullScreenDialog
    {
        public event Action Event_Hidden;
        public Action Event_RequestSent;

        [SerializeField]
        Text m_TitleText;
        [SerializeField]
        Text m_Description;
        [SerializeField]
        Text m_TipText;

        [SerializeField]
        GameObject m_RewardListRoot;

        [SerializeField]
        Button m_TouchButton;

        [SerializeField]
        DailyLoginRewardCellView m_ItemCellPrefab;

        [SerializeField]
        RuntimeAnimatorController m_GotAnimController;

        [SerializeField]
        ScriptableObject m_BorderAnim;

        List<DailyLoginRewardCellView> mDailyRewardList = new List<DailyLoginRewardCellView>();
        
        protected override void Awake()
        {
            base.Awake();
            // Forwards the show tween's end to Event_Hidden; the matching unsubscribe is in
            // OnDestroy.
            mShowTween.Event_OnTweenEnd += OnTweenEnd;
            SetAttendanceList();
            m_TitleText.text = Localization.Get("任務/介面訊息02");
            m_Description.text = string.Empty;
            m_TipText.text = Localization.Get("任務/介面訊息17", "點擊畫面關閉介面");
            m_TouchButton.onClick.AddListener(SendDailyCheckIn);
            m_RewardListRoot.SetActive(false);
        }

        void SetAttendanceList()
        {
            // 拆開成指定區域
            this.mDailyRewardList.Clear();
            // Attendance keys are 1-based: pass i looks up key i + 1, so with Count 7 keys 1 to 7
            // are checked. A missing key is skipped and gets no cell.
            for (var i = 0; i < ClientData.Instance.Attendances.Count; i++)
            {
                if(!ClientData.Instance.Attendances.ContainsKey(i + 1))
                {
                    continue;
                }
                var go = m_ItemCellPrefab.gameObject.InstantiateTo(m_RewardListRoot).GetComponent<DailyLoginRewardCellView>();
                var att = ClientData.Instance.Attendances[i + 1];

                go.Init(this);
                // The cell gets the loop's 0-based i, not its position in mDailyRewardList.
                go.SetAttendanceData(i, att);
                this.mDailyRewardList.Add(go);
            }

            var todayIndex = ClientData.Instance.TodayLoginIndex;
            // TodayLoginIndex indexes the created cells. An index at or past the count gets no
            // highlight and no handler, and then a tap does nothing.
            if ( todayIndex < this.mDailyRewardList.Count)
            {
                this.mDailyRewardList[todayIndex].AddBorderAnim(this.m_BorderAnim);
                this.mDailyRewardList[todayIndex].AddGotAnim(this.m_GotAnimController);
                // The check-in request is sent from this handler, after the got animation
                // finishes, not from the button click.
                this.mDailyRewardList[todayIndex].Event_GotAnimEnd += () => {
                    this.Hide();
                    if(ClientData.Instance.ChekInAvailable)
                    {
                        var reqStr = string.Format("daily_check_in");
                        var req = SocketRequestFactory.Create(SocketReqMode.Default, reqStr);
                        req.SetContent(string.Empty);
                        req.Send();
                        if(this.Event_RequestSent != null)
                        {
                            this.Event_RequestSent();
                        }
                    }
                };
            }
        }

        protected override void Start()
        {
            base.Start();
            if (ClientData.Instance.IsToggle(ServerToggleType.dailyCheckin.ToString(), true))
            {
                // Invoke finds the method by its name string, so renaming OnLoginLobby stops the
                // delayed open without a compile error.
                base.Invoke("OnLoginLobby", 1f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            mShowTween.Event_OnTweenEnd -= OnTweenEnd;
            m_TouchButton.onClick.RemoveAllListeners();
        }

        public override void Show(params object[] args)
        {
            try
            {
                // The root is activated before base.Show so the cells are active when they are
                // refreshed.
                m_RewardListRoot.SetActive(true);
                base.Show(args);
                for (var i = 0; i < this.mDailyRewardList.Count; i++)
                {
                    this.mDailyRewardList[i].RefreshState();
                }
            }
            catch (Exception e)
            {
                // Any exception while showing is logged and not rethrown.
                DebugHelper.LogException(e);
            }
        }

        public override void Hide()
        {
            base.Hide();
            m_RewardListRoot.SetActive(false);
        }

        void OnLoginLobby()
        {
            if(ClientData.Instance.ChekInAvailable)
            {
                Show();
            }
        }

        public void SendDailyCheckIn()
        {
            // Only starts the animation; the request waits for today's Event_GotAnimEnd handler.
            var todayIndex = ClientData.Instance.TodayLoginIndex;

            if (todayIndex < this.mDailyRewardList.Count)
            {
                this.mDailyRewardList[todayIndex].PlayGotAnim();
            }
        }

        void OnTweenEnd()
        {
            if (Event_Hidden != null)
            {
                Event_Hidden();
            }
        }
    }
}
