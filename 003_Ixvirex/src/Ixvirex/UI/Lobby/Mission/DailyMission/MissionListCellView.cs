/*
 * Renders one row of the mission list and turns its button into the right action for that mission.
 * SetMissionData reads the table row held in MissionListPanel.CellData and looks the mission up in
 * ClientData.Instance.Missions. From the server state it picks a MissionProgress value and
 * restyles the texts, check marks and button through the SetAs helpers. OnClickButton later
 * switches on that stored value to open the mission, claim its reward over the socket, or list
 * prerequisites. FixedUpdate keeps a countdown text current from the server deadline, and
 * InitIconLoader must run before SetMissionData for the icon to load, as
 * MissionListPanel.GetCellView does.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex.UI.Lobby.Mission.DailyMission
{
    public sealed class MissionListCellView : EnhancedScrollerCellView
    {
        [SerializeField]
        private RawImage m_MissionIcon;
        [SerializeField]
        private Image m_CheckedForeground;
        [SerializeField]
        private Image m_CheckedIcon;
        [SerializeField]
        private Text m_MissionName;
        [SerializeField]
        private Text m_MissionTip;
        [SerializeField]
        private Text m_MissionReward;
        [SerializeField]
        private Text m_MissionProgressText;

        [SerializeField]
        private Button m_Button;
        [SerializeField]
        private Text m_ButtonText;

        [SerializeField]
        private Text m_RemainingTimeText;

        [SerializeField]
        private Image m_NoticeImg;

        /// <summary>
        /// Serialized by JsonTools in OnClickButton to carry the mission id in the reward claim
        /// command.
        /// </summary>
        [System.Serializable]
        internal class MissionJsonData
        {
            public string mission_id;
        }

        /// <summary>
        /// Chosen in SetMissionData and read only by OnClickButton to decide what a click does.
        /// </summary>
        private enum MissionProgress
        {
            NeedPreMission,
            GotoMission,
            MissionComplete,
            AlreadyGotReward
        }

        private MissionProgress mMissionState;
        private MissionListPanel.CellData mMissionTableData;
        private IconLoader mIconLoader;
        /// <summary>
        /// Shared by every reward text build; SetMissionData empties it after reading, so each call
        /// starts from an empty buffer.
        /// </summary>
        private StringBuilder mStringBuilder = new StringBuilder();

        /// <summary>
        /// Reused buffer of prerequisite entries, cleared at each click before being handed to the
        /// prerequisite modal.
        /// </summary>
        private List<FrontCellData> mFrontDataLists = new List<FrontCellData>();


        /// <summary>
        /// True only when the row data and its server detail exist and Until is positive; both the
        /// countdown in FixedUpdate and the visibility of the remaining time text depend on it.
        /// </summary>
        private bool mHasRemainingTime
        {
            get
            {
                return mMissionTableData != null &&
                    mMissionTableData.Detail != null &&
                    mMissionTableData.Detail.Until > 0;
            }
        }

        /// <summary>
        /// Subscribing in Awake and unsubscribing in OnDestroy gives a recycled cell view a single
        /// click listener for its whole life.
        /// </summary>
        void Awake()
        {
            if (null != m_Button)
            {
                m_Button.onClick.AddListener(OnClickButton);
            }
        }

        void OnDestroy()
        {
            if (null != m_Button)
            {
                m_Button.onClick.RemoveListener(OnClickButton);
            }
        }

        void OnMissionListUpdated()
        {
            if (mMissionTableData != null)
            {
                SetMissionData(mMissionTableData);
            }
        }

        /// <summary>
        /// Creates the loader once per cell view; the scroller reuses views, so later calls from
        /// GetCellView keep the existing loader. The passed MonoBehaviour goes to IconLoader as its
        /// host.
        /// </summary>
        public void InitIconLoader(MonoBehaviour mono)
        {
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_MissionIcon, mono, IconLoadPreAction.Default);
            }
        }

        /// <summary>
        /// A null row stores null and returns before touching any UI, which also stops the
        /// countdown because mHasRemainingTime turns false.
        /// </summary>
        public void SetMissionData(MissionListPanel.CellData tableData)
        {
            mMissionTableData = tableData;
            if (mMissionTableData == null)
                return;

            // Name and tip keys are built from the mission id, so each mission needs both
            // localization entries.
            m_MissionName.text = Localization.Get("任務名稱/" + mMissionTableData.mission.Id);
            m_MissionTip.text = Localization.Get("任務tip/" + mMissionTableData.mission.Id);

            MissionData missionData;

            // The state branch runs only for missions the server has reported.
            if (ClientData.Instance.Missions.TryGetValue(mMissionTableData.mission.Id, out missionData))
            {
                // Progress shows as current/target, for example 3/10.
                m_MissionProgressText.text = string.Format("{0}/{1}", missionData.CurrentProgress, missionData.TargetProgress);

                switch (missionData.State)
                {
                    // Rewarded missions gray out and lock the button.
                    case MissionState.GotReward:
                        mMissionState = MissionProgress.AlreadyGotReward;
                        SetAsAlreayGotReward(true);
                        break;
                    // The gray styling is reset first, then SetAsCompleteMission(true) turns the
                    // button yellow with the claim text.
                    case MissionState.Complete:
                        mMissionState = MissionProgress.MissionComplete;
                        SetAsAlreayGotReward(false);
                        SetAsCompleteMission(true);
                        break;
                    // Disabled missions store GotoMission, but SetToDisabble makes the button
                    // non-interactable, so no click reaches OnClickButton.
                    case MissionState.Disable:
                        mMissionState = MissionProgress.GotoMission;
                        SetToDisabble();
                        break;
                    // Not started or in progress: reset to the normal look with the go-to button.
                    // SetAsNeedOtherMission runs afterward when needed, so its text and hidden
                    // progress override that default.
                    default:
                        SetAsAlreayGotReward(false);
                        SetAsCompleteMission(false);
                        {
                            MissionData preMission = null;
                            string preMissionIdStr = mMissionTableData.mission.前置任務;
                            bool needPreMission = false;
                            if (!string.IsNullOrEmpty(preMissionIdStr))
                            {
                                // Prerequisites are newline-separated ids. Any one that the server
                                // knows and that is neither Complete nor GotReward blocks this
                                // mission, while ids the server doesn't know never block. For
                                // example, with A Complete and B Progressing, "A\nB" sets
                                // needPreMission.
                                foreach (string preMissionId in preMissionIdStr.Split('\n'))
                                {
                                    if (ClientData.Instance.Missions.TryGetValue(preMissionId, out preMission) &&
                                        preMission != null &&
                                        preMission.State != MissionState.Complete &&
                                        preMission.State != MissionState.GotReward)
                                    {
                                        needPreMission = true;
                                    }
                                }
                            }

                            if (needPreMission)
                            {
                                mMissionState = MissionProgress.NeedPreMission;
                                SetAsNeedOtherMission();
                            }
                            else
                            {
                                mMissionState = MissionProgress.GotoMission;
                            }
                        }
                        break;
                }
            }

            // 聊天顯示字串範『例』：「可獲得金幣×50」、「可獲得小黃魚球，機率×5」、「可獲得蛋炒飯，數量×1」
            int currentIndex = 0;

            // currentIndex counts rewards actually written, so the separator goes only between
            // them. The three reward slots are appended in order, and a slot with an unsupported
            // type adds nothing. Example: Gold, an unsupported type, then Item gives gold text,
            // separator, item text, leaving currentIndex at 2.
            AppendRewardString(
                mStringBuilder,
                ref currentIndex,
                mMissionTableData.mission.獎勵類型1,
                mMissionTableData.mission.獎勵參數1,
                mMissionTableData.mission.數量1);

            AppendRewardString(
                mStringBuilder,
                ref currentIndex,
                mMissionTableData.mission.獎勵類型2,
                mMissionTableData.mission.獎勵參數2,
                mMissionTableData.mission.數量2);

            AppendRewardString(
                mStringBuilder,
                ref currentIndex,
                mMissionTableData.mission.獎勵類型3,
                mMissionTableData.mission.獎勵參數3,
                mMissionTableData.mission.數量3);

            // Remove clears the shared builder after reading, so the next row doesn't append to
            // this one.
            m_MissionReward.text = mStringBuilder.ToString();
            mStringBuilder.Remove(0, mStringBuilder.Length);

            // Without InitIconLoader the icon is not loaded. The path is pic/mission/ followed by
            // the table's ICON圖號 value.
            if (mIconLoader != null)
            {
                string icon_name = string.Format("pic/mission/{0}", mMissionTableData.mission.ICON圖號);
                mIconLoader.Load(icon_name, string.Empty);
            }
        }

        /// <summary>
        /// Maps a reward type to a localization key: fixed keys for Diamond and Gold, and the item
        /// name key built from rewardArg for Gun and Item. Any other type returns before writing or
        /// counting. The name and count fill the format from key 任務獎勵/01, and key 任務獎勵/02 is put
        /// before every reward after the first.
        /// </summary>
        static void AppendRewardString(
            StringBuilder sb,
            ref int currentRewardIndex,
            int rewardType,
            string rewardArg,
            int rewardCount)
        {
            string localizationId;

            switch ((RewardType)rewardType)
            {
                case RewardType.Diamond:
                    localizationId = string.Empty
                        + "任務獎勵/04";
                    break;

                case RewardType.Gold:
                    localizationId = string.Empty
                        + "任務獎勵/03";
                    break;

                case RewardType.Gun:
                case RewardType.Item:
                    localizationId = string.Empty
                        + "道具名稱/" + rewardArg;
                    break;

                default:
                    return;
            }

            if (currentRewardIndex > 0)
            {
                sb.Append(Localization.Get("任務獎勵/02"));
            }

            string rewardName = Localization.Get(localizationId);

            sb.AppendFormat(Localization.Get("任務獎勵/01"),
                rewardName,
                rewardCount);

            ++currentRewardIndex;
        }

        /// <summary>
        /// With true, grays the texts, shows the check marks, locks and blackens the button, hides
        /// the progress text and shows the remaining time text if there is a deadline. With false,
        /// it restores white texts, hides the check marks and remaining time and re-enables the
        /// button, leaving button style and progress text to the caller's next step.
        /// </summary>
        private void SetAsAlreayGotReward(bool _alreadyGot)
        {
            if (_alreadyGot)
            {
                m_MissionName.color = m_MissionReward.color = m_MissionTip.color = Ixvirex.Lobby.GRAY_COLOR;
            }
            else
            {
                m_MissionName.color = m_MissionReward.color = m_MissionTip.color = Color.white;
            }

            m_CheckedForeground.enabled = _alreadyGot;
            m_CheckedIcon.enabled = _alreadyGot;
            m_Button.interactable = !_alreadyGot;

            // The countdown therefore shows only for rewarded missions with a deadline;
            // FixedUpdate still updates the text while it is hidden.
            m_RemainingTimeText.enabled = _alreadyGot && mHasRemainingTime;

            if (_alreadyGot)
            {
                Ixvirex.Lobby.SetBlackButton(m_ButtonText, m_Button.image);
                m_MissionProgressText.enabled = false;

                m_ButtonText.text = Localization.Get("任務/介面訊息13");
                m_ButtonText.color = Ixvirex.Lobby.GRAY_COLOR;
            }
            else
            {
                m_ButtonText.color = Color.white;
            }
        }

        /// <summary>
        /// Grays the texts, marks the progress red, hides the check marks and remaining time, and
        /// locks the button with the key 介面訊息18 text.
        /// </summary>
        private void SetToDisabble()
        {
            Ixvirex.Lobby.SetBlackButton(m_ButtonText, m_Button.image);
            m_MissionName.color = Ixvirex.Lobby.GRAY_COLOR;
            m_MissionTip.color = Ixvirex.Lobby.GRAY_COLOR;
            m_MissionReward.color = Ixvirex.Lobby.GRAY_COLOR;

            m_ButtonText.color = Ixvirex.Lobby.GRAY_COLOR;
            m_MissionProgressText.color = Color.red;

            m_CheckedForeground.enabled =
                m_CheckedIcon.enabled = false;

            m_Button.interactable = false;
            m_MissionProgressText.enabled = true;
            m_ButtonText.text = Localization.Get("任務/介面訊息18");
            m_RemainingTimeText.enabled = false;
        }

        /// <summary>
        /// True gives the yellow claim button with green progress. False gives the black button
        /// with red progress and a go-to text, where 前往類型 8 formats key 介面訊息19 with an extra
        /// argument instead of using key 介面訊息14. The notice image shows only on unfinished missions
        /// whose 任務類型 is 4.
        /// </summary>
        private void SetAsCompleteMission(bool value)
        {
            if (value)
            {
                Ixvirex.Lobby.SetYellowButton(m_ButtonText, m_Button.image);

                m_MissionProgressText.enabled = true;
                m_MissionProgressText.color = Ixvirex.Lobby.GREEN_COLOR;
                m_ButtonText.text = Localization.Get("任務/介面訊息12");
            }
            else
            {
                Ixvirex.Lobby.SetBlackButton(m_ButtonText, m_Button.image);
                m_MissionProgressText.enabled = true;
                m_MissionProgressText.color = Color.red;

                switch (mMissionTableData.mission.前往類型)
                {
                    case 8:
                        m_ButtonText.text = Localization.Get("任務/介面訊息19", "填寫生日");
                        break;

                    default:
                        m_ButtonText.text = Localization.Get("任務/介面訊息14");
                        break;
                }
            }

            // set notice info
            m_NoticeImg.enabled =
                value == false &&
                mMissionTableData.mission.任務類型 == 4;
        }

        /// <summary>
        /// Called after SetAsCompleteMission(false), overriding its button text and hiding the
        /// progress count.
        /// </summary>
        private void SetAsNeedOtherMission()
        {
            Ixvirex.Lobby.SetBlackButton(m_ButtonText, m_Button.image);
            m_MissionProgressText.enabled = false;
            m_ButtonText.text = Localization.Get("任務/介面訊息15");
        }

        /// <summary>
        /// AlreadyGotReward does nothing. The other states go to the mission through 前往類型, send the
        /// reward claim, or list prerequisites.
        /// </summary>
        private void OnClickButton()
        {
            switch (mMissionState)
            {
                case MissionProgress.AlreadyGotReward:
                    break;
                case MissionProgress.GotoMission:
                    Assets.Script.UI.Lobby.MissionCommonMethod.GotoAction(mMissionTableData.mission.前往類型);
                    break;
                case MissionProgress.MissionComplete:
                    {
                        // Sends get_mission_reward followed by the JSON of a MissionJsonData
                        // holding the mission id; no reply is handled here.
                        MissionJsonData data = new MissionJsonData();
                        data.mission_id = mMissionTableData.mission.Id;
                        string missionIdJsonString = JsonTools.ToJson(data);
                        string cmdString = string.Format("get_mission_reward {0}", missionIdJsonString);
                        SocketRequestFactory.Create(SocketReqMode.Default, cmdString).Send();
                    }
                    break;

                case MissionProgress.NeedPreMission:

                    // Lists every prerequisite that the server knows and that has a Detail,
                    // whatever its state, so finished ones appear next to blocking ones. The modal
                    // receives the list as the single element of its argument array.
                    mFrontDataLists.Clear();
                    // The prerequisite field may hold several ids, one per line.
                    string[] allMissionIdStrs = mMissionTableData.mission.前置任務.Split('\n');
                    MissionData data2 = null;

                    for (int i = 0; i < allMissionIdStrs.Length; i++)
                    {
                        if (ClientData.Instance.Missions.TryGetValue(allMissionIdStrs[i], out data2) &&
                            data2 != null &&
                            data2.Detail != null)
                        {
                            FrontCellData frontData;
                            frontData = new FrontCellData();

                            frontData.Name = Localization.Get("任務名稱/" + data2.Id) + "：";
                            frontData.Tip = Localization.Get("任務tip/" + data2.Id);
                            frontData.State = data2.State;
                            mFrontDataLists.Add(frontData);
                        }
                    }

                    LobbyModal.Instance.FrontMissionModal.
                       Show(new object[] { mFrontDataLists });
                    break;

            }
        }

        void FixedUpdate()
        {
            // Runs at the fixed time step; rows without a positive Until skip all work.
            if (!mHasRemainingTime)
                return;

            // 到某時間差 = 結束時間 - 現伺服器時間
            // 到某時間差 = 結束時間(伺服器時間) - 現伺服器時間

            System.DateTime endTime = mMissionTableData.Detail.CachedUntilDateTime
                + ClientData.Instance.ServerTimeSpan;

            // The cached deadline shifted by ServerTimeSpan is compared with local UTC now.
            // Example: 3725 seconds left gives hours 1, minutes 62 % 60 = 2 and seconds 3725 % 60
            // = 5, shown as 01:02:05. Hours do not wrap, so 30 hours left shows 30:00:00.
            System.TimeSpan timeSpan = endTime - System.DateTime.UtcNow;

            if (timeSpan.TotalMilliseconds > -1)
            {
                int seconds = Mathf.Max((int)timeSpan.TotalSeconds % 60);
                int minutes = Mathf.Max((int)timeSpan.TotalMinutes % 60);
                int hours = Mathf.Max((int)timeSpan.TotalHours, 0);

                m_RemainingTimeText.text = string.Format(
                    "{0:00}:{1:00}:{2:00}",
                    hours,
                    minutes,
                    seconds);
            }
            else if (m_RemainingTimeText.enabled)
            {
                // Once the deadline has passed the text is hidden, and it stays hidden until
                // SetAsAlreayGotReward enables it again.
                m_RemainingTimeText.enabled = false;
            }
        }
    }
}
