/*
 * Drives the lobby's notification strip from socket events on the client singleton. Team invites
 * and matching broadcasts fill the message, store a confirm callback and open it. Chat, whisper
 * and system messages only vibrate the button and show the icon. Refusals and auto-rejects hide
 * it. Start subscribes every handler and OnDestroy removes them. Lock silences all handlers, and
 * an open web view page keeps the message closed while the tween still plays.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat {
    public class ChatNotifyPanel : MonoBehaviour {
        private const string MSG_ANI_BOOL = "IsShow";
        private const string BTN_ANI_TRIGGER = "IsVibrating";
        [SerializeField]
        private Animator m_MsgAnimator;
        [SerializeField]
        private Animator m_ButtonAnimator;
        [SerializeField]
        private GameObject m_NotificationIcon;
        [SerializeField]
        private Button m_ConfirmButton;
        [SerializeField]
        private Text m_Msg;

        private ClientData mClient;

        /// <summary>
        /// While true, every event handler returns early. Lock sets it and Unlock clears it.
        /// </summary>
        private bool mIsLock;
        /// <summary>
        /// Mirrors whether the web view page is open. While set, Show plays only the button tween
        /// and leaves the message and confirm button closed.
        /// </summary>
        private bool mIsLockMsg;
        /// <summary>
        /// Set by a team invite so a later matching broadcast cannot overwrite it. Only Hide clears
        /// it.
        /// </summary>
        private bool mIrreplaceable;
        /// <summary>
        /// Handle of the pending five-second auto-hide. Show and Hide stop it so an older timer
        /// cannot close a newer message.
        /// </summary>
        private Coroutine mAutoHide;
        /// <summary>
        /// Run by the confirm button. Hide clears it, so each message sets its own.
        /// </summary>
        private Action mCallback;

        private void Start() {
            mClient = ClientData.Instance;
            m_Msg.text = string.Empty;
            // Calling Open here leaves the panel active but hidden, with empty text, before any
            // event arrives.
            Open();
            mClient.Socket_TeamInvite += Event_TeamInvite;
            mClient.Socket_TeamRefuse += Event_TeamRefuse;
            mClient.Socket_Talk += Event_Talk;
            mClient.Socket_Whisper += Event_Whisper;            
            mClient.Socket_MatchingBroadcast += Event_MatchingBroadcast;
            mClient.Socket_SystemBroadcast += Event_SystemBroadcast;
            LobbyModal.Instance.TeamInvitePanel.Event_AutoReject += Event_AutoReject;
            LobbyEventDispatcher.Event_OnWebViewPage += Event_OnServicesReportPage;

            m_ConfirmButton.onClick.AddListener(OnConfirmButton_Click);
        }

        private void OnDestroy() {
            if (mClient != null) {
                mClient.Socket_TeamInvite -= Event_TeamInvite;
                mClient.Socket_TeamRefuse -= Event_TeamRefuse;
                mClient.Socket_Talk -= Event_Talk;
                mClient.Socket_Whisper -= Event_Whisper;                
                mClient.Socket_MatchingBroadcast -= Event_MatchingBroadcast;
                mClient.Socket_SystemBroadcast -= Event_SystemBroadcast;
            }
            // LobbyModal may already be gone during teardown, so its unsubscribe is guarded.
            if (LobbyModal.Instance != null) {
                LobbyModal.Instance.TeamInvitePanel.Event_AutoReject -= Event_AutoReject;
            }
            LobbyEventDispatcher.Event_OnWebViewPage -= Event_OnServicesReportPage;

            m_ConfirmButton.onClick.RemoveListener(OnConfirmButton_Click);
        }

        public void Open() {
            gameObject.SetActive(true);
            Hide();
        }

        public void Close() {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides only on the transition into the locked state. Unlock does not re-show anything.
        /// </summary>
        public void Lock() {
            if (mIsLock) {
                return;
            }
            mIsLock = true;
            Hide();
        }

        public void Unlock() {
            mIsLock = false;
        }

        private void Show() {
            if (mAutoHide != null) {
                StopCoroutine(mAutoHide);
            }
            // Under the web view lock the button stays non-interactive, but the icon and vibration
            // still play.
            if (!mIsLockMsg) {
                m_ConfirmButton.interactable = true;
                m_MsgAnimator.SetBool(MSG_ANI_BOOL, true);
            }
            PlayNotifyTween();
        }

        private void Hide() {
            if (mAutoHide != null) {
                StopCoroutine(mAutoHide);
            }
            // Also resets the callback and the irreplaceable flag, so the next message starts from
            // a clean state.
            m_ConfirmButton.interactable = false;
            m_MsgAnimator.SetBool(MSG_ANI_BOOL, false);
            m_NotificationIcon.SetActive(false);
            mCallback = null;
            mIrreplaceable = false;
        }

        private void PlayNotifyTween() {
            // Resetting first drops any trigger still pending, so each notification queues exactly
            // one vibration.
            m_ButtonAnimator.ResetTrigger(BTN_ANI_TRIGGER);
            m_ButtonAnimator.SetTrigger(BTN_ANI_TRIGGER);
            m_NotificationIcon.SetActive(true);
        }

        private void OnConfirmButton_Click() {
            if (mCallback != null) {
                mCallback();
            }
            // The callback must run before Hide, because Hide nulls mCallback.
            Hide();
        }

        private IEnumerator AutoHide(float _time) {
            yield return new WaitForSeconds(_time);
            Hide();
        }

        #region Event

        private void Event_TeamInvite(STeamInvite _data) {
            // Players already handling an invite are skipped, even when the panel is unlocked.
            if (!TeamInvitePanel.CanBeInvited) {
                // 正在邀協中的玩家
                return;
            }
            if (mIsLock) {
                return;
            }
            // The sender name is wrapped in green rich text inside the localized invite body.
            // Region 0 picks the practice-mode key and any other region picks the battle-mode key,
            // with the mode number formatted in.
            string senderColor = string.Format("<color=#00ff00>{0}</color>", _data.name);
            string inviteMsg = string.Format(Localization.Get("介面文字/組隊邀請內文"), senderColor);
            string modeName = Localization.GetFormat(
                (_data.region == 0) ? "練習模式/{0}" : "戰鬥模式/{0}",
                _data.mode);
            mCallback = CallbackModel.ConfirmTeamInvite;
            m_Msg.text = string.Format("{0} <color=#ffff00>{1}</color>",
                inviteMsg, modeName);
            // No auto-hide is started, so an invite stays up until it is confirmed, refused,
            // auto-rejected or locked.
            mIrreplaceable = true;
            Show();
        }

        private void Event_MatchingBroadcast(int _mode) {
            if (mIsLock || mIrreplaceable) {
                return;
            }
            m_Msg.text = Localization.GetFormat("聊天/配對訊息_{0}", _mode);
            mCallback = CallbackModel.GetMatchingCallback(_mode);
            Show();
            // Started after Show, because Show stops any earlier timer.
            mAutoHide = StartCoroutine(AutoHide(5f));
        }

        private void Event_TeamRefuse(bool _result) {
            if (mIsLock) {
                return;
            }
            Hide();
        }

        private void Event_Talk(string _sender, string _msg) {
            // The player's own messages are ignored. Others only animate the button and leave the
            // text unchanged.
            if (mIsLock || _sender == ClientData.Instance.UserName) {
                return;
            }
            PlayNotifyTween();
        }

        private void Event_Whisper(string _sender, string _to, string _msg) {
            if (mIsLock || _sender == ClientData.Instance.UserName) {
                return;
            }
            PlayNotifyTween();
        }

        private void Event_SystemBroadcast(string _msg) {
            if (mIsLock) {
                return;
            }
            PlayNotifyTween();
        }

        private void Event_AutoReject() {
            if (mIsLock) {
                return;
            }
            Hide();
        }

        private void Event_OnServicesReportPage(bool _isOpen) {
            // Closing the page only clears the flag and does not re-show a previous message.
            mIsLockMsg = _isOpen;
            if (_isOpen) {
                Hide();
            }
        }        

        #endregion
    }
}
