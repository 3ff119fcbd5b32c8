/*
 * Runs the daily-login tutorial step. If a check-in is available, it shows the target UI, hooks
 * the check-in socket events and modal callbacks, and sends the check-in itself after three
 * seconds; otherwise the step ends at once. The server reply then picks the path. A chest reward
 * waits for the chest animation and the reward dialog, while other rewards or the separate reward
 * event open the login reward modal. Errors and unknown days end the step directly. The completion
 * callbacks all call OnStepEnd, and OnDisable removes the socket handlers.
 */
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Mission;
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby
{
    public class DailyLogin : MonoBehaviour
    {
        [SerializeField]
        private LobbyTutorialMain m_Main = null;
        [SerializeField]
        private GameObject m_TargetRoot = null;
        [SerializeField]
        private AttendanceModal m_DailyLoginModal = null;
        [SerializeField]
        private ChestOpeningHandler m_ChestHandler = null;

        /// <summary>
        /// Raw JSON from the last check-in source event, attached to reports.
        /// </summary>
        private string mSource;
        /// <summary>
        /// Handle to the delayed auto check-in, kept so that a skip can stop it before it sends.
        /// </summary>
        private Coroutine mAutoPlay = null;

        #region Unity methods

        private void OnEnable()
        {
            if(ClientData.Instance.ChekInAvailable)
            {
                m_TargetRoot.SetActive(true);
                mAutoPlay = StartCoroutine(this.AutoPlay());
            }
            else
            {
                this.OnStepEnd();
            }
        }

        private void OnDisable()
        {
            ClientData.Instance.Socket_DailyCheckInSource -= Socket_DailyCheckSource;
            ClientData.Instance.Socket_DailyCheckIn -= Socket_DailyCheckIn;
            ClientData.Instance.Socket_DailyCheckInError -= Socket_DailyCheckInError;
            ClientData.Instance.Socket_GetDailyLoginReward -= Socket_GetDailyLoginReward;

            // Clears the chest callback only if it still points at this component, leaving a
            // callback set by anything else in place.
            if(m_ChestHandler.OnItemAnimationEnd == this.Callback_ChestAnimEnd)
            {
                m_ChestHandler.OnItemAnimationEnd = null;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells the tutorial dispatcher that the login reward was received before advancing the
        /// tutorial.
        /// </summary>
        private void OnStepEnd()
        {
            TutorialEventDispatcher.ReceivedDailyLoginReward();
            m_Main.StepEnd();
        }

        private IEnumerator AutoPlay()
        {
            ClientData.Instance.Socket_DailyCheckInSource += Socket_DailyCheckSource;
            ClientData.Instance.Socket_DailyCheckIn += Socket_DailyCheckIn;
            ClientData.Instance.Socket_DailyCheckInError += Socket_DailyCheckInError;
            ClientData.Instance.Socket_GetDailyLoginReward += Socket_GetDailyLoginReward;

            // Cancel lets the player skip before the request goes out; RequestSent clears it once
            // sending starts.
            m_DailyLoginModal.Event_Cancel = Callback_AttendingModalSkipped;
            m_DailyLoginModal.Event_RequestSent = Callback_AttendingModalRequestSent;
            m_ChestHandler.OnItemAnimationEnd = Callback_ChestAnimEnd;
            // Keeps the modal on screen for three seconds before the check-in is sent
            // automatically.
            yield return new WaitForSeconds(3);
            m_DailyLoginModal.SendDailyCheckIn();
        }

        private void Socket_DailyCheckSource(string _json)
        {
            mSource = _json;
        }

        private void Socket_DailyCheckIn(int _today)
        {
            AttendanceData data = null;
            // _today is the key into the cached attendance table, and a day not found there ends
            // the step.
            if (ClientData.Instance.Attendances.TryGetValue(_today, out data))
            {
                var rewardItemModal = LobbyModal.Instance.RewardItemsDialog;
                rewardItemModal.Event_UsedItemFailed = Callback_UsedItemFailed;

                if (data.Type == RewardType.Item)
                {
                    var itemDataType = (ItemDataType)data.RewardItem.道具類別;
                    // A chest reward is left to the chest animation, and the flow resumes in
                    // Callback_ChestAnimEnd; the reward event handler stays subscribed on this
                    // path.
                    if (itemDataType == ItemDataType.ChestItem)
                    {
                        m_ChestHandler.OnItemAnimationEnd = Callback_ChestAnimEnd;
                        return;
                    }
                }

                // 如果代表未精準追到, 仍然結束教學
                ClientData.Instance.Socket_GetDailyLoginReward -= Socket_GetDailyLoginReward;
                // The reward handler was removed just above so that the modal is not shown again
                // if that event also arrives. This path and Socket_GetDailyLoginReward each
                // unsubscribe the other.
                Report("DailyLoginReward_NoChest", $"day:{_today}");
                LobbyModal.Instance.DailyLoginRewardModal.Event_Confirm = Callback_GetReward;
                LobbyModal.Instance.DailyLoginRewardModal.Show(data);
            }
            else
            {
                this.OnStepEnd();
            }
        }

        /// <summary>
        /// Records a custom exception with the given title and reason, then sets the attendance,
        /// source and user id keys for tracking.
        /// </summary>
        private void Report(string _title, string _reason)
        {
            FabricReport.RecordCustomException(_title, _reason, string.Empty);
            FabricReport.SetKeyValue("attendance", ClientData.Instance.AttendancesJsonForTracking);
            FabricReport.SetKeyValue("source", mSource);
            FabricReport.SetKeyValue("fuid", ClientData.Instance.UserData.fuid);
        }

        private void Socket_DailyCheckInError()
        {
            this.OnStepEnd();
        }

        private void Socket_GetDailyLoginReward(AttendanceData _data)
        {
            // Removes the check-in handler so that only one of the two handlers opens the reward
            // modal.
            ClientData.Instance.Socket_DailyCheckIn -= Socket_DailyCheckIn;
            Report("DailyLoginReward_CanNotOpenChest", $"day:{_data.DayID}");
            LobbyModal.Instance.DailyLoginRewardModal.Event_Confirm = Callback_GetReward;
            LobbyModal.Instance.DailyLoginRewardModal.Show(_data);            
        }

        private void Callback_AttendingModalSkipped()
        {
            if (mAutoPlay != null)
            {
                this.StopCoroutine(mAutoPlay);
                mAutoPlay = null;
            }

            // After a skip, the check-in is sent directly with an empty body if one is still
            // available. The reply arrives through the handlers AutoPlay hooked before its wait.
            if(ClientData.Instance.ChekInAvailable)
            {
                SocketRequestFactory.Create(SocketReqMode.Default, "daily_check_in").SetContent(string.Empty).Send();
            }
            else
            {
                this.OnStepEnd();
            }
        }

        private void Callback_AttendingModalRequestSent()
        {
            m_DailyLoginModal.Event_Cancel = null;
        }

        private void Callback_CloseRewardDialog()
        {
            this.OnStepEnd();
        }

        /// <summary>
        /// Sets up the reward dialog so that confirming, cancelling or a failed item use each end
        /// the step.
        /// </summary>
        private void Callback_ChestAnimEnd()
        {
            var rewardItemModal = LobbyModal.Instance.RewardItemsDialog;
            rewardItemModal.Event_Confirm = Callback_CloseRewardDialog;
            rewardItemModal.Event_Cancel = Callback_CloseRewardDialog;
            rewardItemModal.Event_UsedItemFailed = Callback_UsedItemFailed;
        }

        private void Callback_UsedItemFailed()
        {
            this.OnStepEnd();
        }

        private void Callback_GetReward()
        {
            this.OnStepEnd();
        }

        #endregion
    }
}
