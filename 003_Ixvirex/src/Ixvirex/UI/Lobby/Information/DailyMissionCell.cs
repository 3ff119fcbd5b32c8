/*
 * Drives one lobby cell that shows a mission's icon, title, subtitle, checked overlay and an
 * optional looping border animation. SetMission fills the cell from a MissionData. It picks the
 * title by mission type, and the subtitle, its colour, the overlay and the border by mission
 * state. For the GotReward state it starts a countdown to the mission's Until time: Update
 * rewrites the subtitle every frame, and the callback registered in Awake puts the mission name
 * back once the interval elapses. Two other public methods reuse the same widgets to show fixed
 * update-notice and update-reward content.
 */
namespace Ixvirex.UI.Lobby.Information
{
    using UnityEngine;
    using UnityEngine.UI;

    public class DailyMissionCell : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_MissionIcon;

        [SerializeField]
        private Image m_CheckedForeground;

        [SerializeField]
        private Image m_CheckedIcon;

        [SerializeField]
        private Text m_MissionTitleText;

        [SerializeField]
        private Text m_MissionSubTitleText;

        [SerializeField]
        private GameObject m_Border;

        [SerializeField]
        private ScriptableObject m_BorderAnim;

        /// <summary>
        /// Created on first use by SetMission or either update method, then reused by all of them.
        /// </summary>
        private IconLoader mMissionIconLoader;
        private SimpleTimer mLimitMissionCDTimer;
        /// <summary>
        /// Seconds left in the countdown: set from Until minus the current Unix time, then lowered
        /// by the frame delta in Update.
        /// </summary>
        private double limitMissionCdTime;
        /// <summary>
        /// Format string with one placeholder, which is filled with the remaining-time text.
        /// </summary>
        private string limitMissionUntilText;
        private UltraAnim mBorderAnim;
        private MissionData mMissionData;

        public int limitMissionGoTo;

        private void Awake()
        {
            // Created here so that SetMission and Update can use it; OnLimitMissionCDFinish is
            // registered as its interval callback.
            mLimitMissionCDTimer = new SimpleTimer();
            mLimitMissionCDTimer.SetIntervalEvent(this.OnLimitMissionCDFinish);
            limitMissionUntilText = Localization.Get("大廳介面/限時重置時間", "剩餘{0}開啟");
        }

        private void Start()
        {
            if (m_BorderAnim != null)
            {
                // The border component exists only after this runs, so SetBordeAnim calls made
                // before Start do nothing.
                this.AddBorderAnim(m_BorderAnim);
            }
        }

        private void Update()
        {
            if (this.mLimitMissionCDTimer.IsActive)
            {
                // The timer gets the frame delta to decide when the interval ends, while
                // limitMissionCdTime tracks the same time for display. For example, 60 s left and
                // a 0.02 s frame leave 59.98, which is shown from the truncated value 59.
                this.mLimitMissionCDTimer.AddTime(Time.deltaTime);
                this.limitMissionCdTime -= Time.deltaTime;
                this.m_MissionSubTitleText.text = string.Format(this.limitMissionUntilText, Utility.GetNormalizedTimeText((int)this.limitMissionCdTime));
            }
        }

        private void OnLimitMissionCDFinish()
        {
            if (this.mMissionData != null)
            {
                // Replaces the countdown with the mission's localized name, looked up by its Id,
                // and resets the colour from the countdown tint.
                this.m_MissionSubTitleText.text = Localization.Get("任務名稱/" + this.mMissionData.Detail.Id, "期限領鑽石");
                this.m_MissionSubTitleText.color = Color.white;
            }
        }

        public void SetMission(MissionData _missionData)
        {
            this.mMissionData = _missionData;
            // A null mission is logged and leaves the widgets showing their previous content.
            // Because mMissionData is now null, OnLimitMissionCDFinish will no longer write a
            // mission name.
            if (this.mMissionData == null)
            {
                DebugHelper.LogError("找不到限時任務");
                return;
            }

            if (this.mMissionIconLoader == null)
            {
                this.mMissionIconLoader = new IconLoader(this.m_MissionIcon, this, IconLoadPreAction.Default);
            }

            string iconPath = string.Format("pic/mission/{0}", mMissionData.Detail.ICON圖號);
            this.mMissionIconLoader.Load(iconPath, string.Empty);

            // Types outside these four cases leave the title text unchanged.
            switch ((MissionType)this.mMissionData.Detail.任務類型)
            {
                case MissionType.Archivement:
                    this.m_MissionTitleText.text = Localization.Get("標題/成就", "成就");
                    break;
                case MissionType.Daily:
                    this.m_MissionTitleText.text = Localization.Get("標題/日常任務", "日常任務");
                    break;
                case MissionType.Special:
                    this.m_MissionTitleText.text = Localization.Get("標題/特殊任務", "特殊任務");
                    break;
                case MissionType.Limit:
                    this.m_MissionTitleText.text = Localization.Get("大廳介面/限時任務", "限時任務");
                    break;
            }

            switch (this.mMissionData.State)
            {
                case MissionState.NotComplete:
                case MissionState.Progressing:
                    this.m_MissionSubTitleText.text = Localization.Get("任務名稱/" + this.mMissionData.Detail.Id);
                    this.m_MissionSubTitleText.color = Color.white;
                    this.SetAsAlreayGotReward(false);
                    this.SetBordeAnim(false);
                    break;
                case MissionState.Complete:
                    this.m_MissionSubTitleText.text = Localization.Get("大廳介面/點擊領賞", "點擊領賞");
                    this.m_MissionSubTitleText.color = Color.white;
                    this.SetAsAlreayGotReward(false);
                    this.SetBordeAnim(true);
                    break;
                case MissionState.GotReward:
                    // For example, Until 1000 and NowUnixTime 940 give a 60-second interval. The
                    // subtitle text is not set here; Update writes it on each frame while the
                    // timer is active.
                    this.limitMissionCdTime = (float)(this.mMissionData.Until - ClientData.Instance.NowUnixTime);
                    this.mLimitMissionCDTimer.SetIntervalTime((float)this.limitMissionCdTime);
                    this.mLimitMissionCDTimer.Initial();
                    // Full red, green 180/255 (about 0.71) and no blue.
                    this.m_MissionSubTitleText.color = new Color(1, 180 / (float)255, 0);
                    this.SetAsAlreayGotReward(true);//should show already got
                    this.SetBordeAnim(false);
                    break;
                // Any other state blanks the subtitle and hides both the overlay and the border.
                default:
                    this.m_MissionSubTitleText.text = string.Empty;
                    this.SetAsAlreayGotReward(false);
                    this.SetBordeAnim(false);
                    break;
            }
        }

        /// <summary>
        /// Toggles the foreground and the check icon together, so they are always shown or hidden
        /// as a pair.
        /// </summary>
        private void SetAsAlreayGotReward(bool _alreadyGot)
        {
            this.m_CheckedForeground.enabled = _alreadyGot;
            this.m_CheckedIcon.enabled = _alreadyGot;
        }

        /// <summary>
        /// Does nothing until AddBorderAnim has created the component. True plays the "play"
        /// section, passing -1 to PlaySection; false stops it.
        /// </summary>
        private void SetBordeAnim(bool value)
        {
            if (value)
            {
                if (this.mBorderAnim != null)
                {
                    this.mBorderAnim.PlaySection("play", -1);
                }
            }
            else
            {
                if (this.mBorderAnim != null)
                {
                    this.mBorderAnim.Stop();
                }
            }
        }

        /// <summary>
        /// Adds an UltraAnim to m_Border only once; later calls are ignored, even with a different
        /// asset. The asset is cast with as, so anything that is not an UltraAnimFile reaches
        /// UpdateAnimFile as null. The new component is stopped at once so the border stays still
        /// until SetBordeAnim(true).
        /// </summary>
        public void AddBorderAnim(ScriptableObject _bordeAnim)
        {
            if (null == this.mBorderAnim)
            {
                this.mBorderAnim = this.m_Border.AddComponent<UltraAnim>();
                this.mBorderAnim.UpdateAnimFile(_bordeAnim as UltraAnimFile);
                this.mBorderAnim.enabled = true;
                this.mBorderAnim.Stop();
            }
        }

        /// <summary>
        /// Shows fixed update-reward content with the shared icon and a playing border. Neither
        /// this method nor ShowNoticeUpdateUI touches mMissionData or the countdown timer.
        /// </summary>
        public void ShowGetUpdateRewardUI()
        {
            if (this.mMissionIconLoader == null)
            {
                this.mMissionIconLoader = new IconLoader(this.m_MissionIcon, this, IconLoadPreAction.Default);
            }

            this.mMissionIconLoader.Load("pic/mission/mission_52", string.Empty);
            this.m_MissionTitleText.text = Localization.Get("大廳介面/更新完成", "更新完成");
            this.m_MissionSubTitleText.text = Localization.Get("大廳介面/更新完說明", "前往領【鑽石】x5");
            this.m_MissionSubTitleText.color = Color.white;
            this.SetAsAlreayGotReward(false);
            this.SetBordeAnim(true);
        }

        /// <summary>
        /// Uses the same widgets as ShowGetUpdateRewardUI, but with the notice texts and the border
        /// stopped.
        /// </summary>
        public void ShowNoticeUpdateUI()
        {
            if (this.mMissionIconLoader == null)
            {
                this.mMissionIconLoader = new IconLoader(this.m_MissionIcon, this, IconLoadPreAction.Default);
            }

            this.mMissionIconLoader.Load("pic/mission/mission_52", string.Empty);
            this.m_MissionTitleText.text = Localization.Get("大廳介面/更新版本", "下載新版本");
            this.m_MissionSubTitleText.text = Localization.Get("大廳介面/更新前說明", "立即送【鑽石】x5");
            this.m_MissionSubTitleText.color = Color.white;
            this.SetAsAlreayGotReward(false);
            this.SetBordeAnim(false);
        }
    }
}
