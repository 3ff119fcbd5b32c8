/*
 * Lobby chat notification strip driven by NotifyModel events. One DOTween size tween on the
 * background is reused in both directions: playing backwards slides the strip in, and playing
 * forward slides it out. CheckNextMessage takes queued messages one at a time. It runs when the
 * model announces a message and again after each slide-out completes, so queued messages follow
 * one another. Messages can hide on a timer or through the confirm button, which first runs the
 * current message's callback. Lock clears the queue and hides at once, while Unlock only lifts the
 * lock flag.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChatNotificationPanel : MonoBehaviour
    {
        private const string BTN_ANI_TRIGGER = "IsVibrating";

        [SerializeField]
        private Animator m_ButtonAnimator;
        
        [SerializeField]
        private GameObject m_NotificationIcon;
        
        [SerializeField]
        private Button m_ConfirmButton;
        
        [SerializeField]
        private RectTransform m_BackgroundRectTrans;

        [SerializeField]
        private Text m_Msg;

        private NotifyModel mModel;

        private Tweener mMessageTween;

        private Coroutine mAutoHide;
        
        private void Awake()
        {
            mModel = new NotifyModel();
            mModel.Event_CloseNotification += Event_CloseNotification;
            mModel.Event_InviteNotification += Event_InviteNotification;
            mModel.Event_NotifyMessage += Event_NotifyMessage;
            mModel.Event_NotifyWithoutMessage += Event_NotifyWithoutMessage;
            
            // The tween is built once and kept alive with SetAutoKill(false) so it can be replayed
            // either way. Goto(1) jumps to its end size delta (-935, 0), the collapsed state, and
            // isBackwards false marks the strip as hidden.
            mMessageTween = m_BackgroundRectTrans.DOSizeDelta(new Vector2(-935, 0), 0.3f);
            mMessageTween.SetAutoKill(false);
            mMessageTween.Goto(1);
            // OnComplete fires when forward play ends and OnRewind when backward play reaches the
            // start. Both lead to OnMessageTweenComplete, which branches on isBackwards.
            mMessageTween.OnPlay(OnMessageTweenStart).OnComplete(OnMessageTweenComplete).OnRewind(OnMessageTweenComplete).Pause();
            mMessageTween.isBackwards = false;
            m_BackgroundRectTrans.gameObject.SetActive(false);
            m_Msg.text = string.Empty;
            
            // With isBackwards still false, the Hide inside Open only disables the button and the
            // icon; no tween plays.
            Open();

            m_ConfirmButton.onClick.AddListener(OnConfirmButton_Click);
        }
        
        private void Start()
        {
            BroadcastModel.Check();
        }
        
        private void OnDestroy()
        {
            mModel.Event_CloseNotification -= Event_CloseNotification;
            mModel.Event_InviteNotification -= Event_InviteNotification;
            mModel.Event_NotifyMessage -= Event_NotifyMessage;
            mModel.Event_NotifyWithoutMessage -= Event_NotifyWithoutMessage;
            mModel.Destroy();
            m_ConfirmButton.onClick.RemoveListener(OnConfirmButton_Click);
        }
        
        public void Open()
        {
            gameObject.SetActive(true);
            Hide(false);
        }
        
        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Lock()
        {
            // A repeated Lock does nothing, so the queue is not cleared and the panel is not
            // hidden twice.
            if (mModel == null || mModel.IsLockAll)
            {
                return;
            }
            
            mModel.IsLockAll = true;
            // Queued messages are discarded here, and Unlock does not bring them back.
            mModel.Clear();
            Hide(true);
        }
        
        public void Unlock()
        {
            if (mModel == null )
            {
                return;
            }
            
            mModel.IsLockAll = false;
        }
        
        /// <summary>
        /// Returns while the tween is playing; when a slide-out completes, this runs again, so a
        /// message that arrives mid-animation waits its turn.
        /// </summary>
        private void CheckNextMessage()
        {
            if (mMessageTween.IsPlaying())
            {
                return;
            }
            
            var data = mModel.GetNextData();
            
            if (data == null)
            {
                // With an empty queue, only a strip that is currently shown gets hidden.
                if (mMessageTween.isBackwards)
                {
                    Hide();    
                }
                
                return;
            }
            
            m_Msg.text = data.Message;
            Show();
            SetAutoHide(data.AutoHideTime);
        }
        
        private void Show()
        {
            if (mAutoHide != null)
            {
                StopCoroutine(mAutoHide);
            }
            
            // While IsLockMessage is set, the strip is not opened, but the button still vibrates
            // and the icon still appears.
            if (!mModel.IsLockMessage)
            {
                m_ConfirmButton.interactable = true;
                m_BackgroundRectTrans.gameObject.SetActive(true);
                // Jumping to the collapsed end first makes the slide-in replay from scratch, even
                // if the strip is already open.
                mMessageTween.Goto(1);
                mMessageTween.PlayBackwards();                
            }
            
            PlayNotifyTween();
        }
        
        private void Hide(bool _hideImmediately = false)
        {
            if (mAutoHide != null)
            {
                StopCoroutine(mAutoHide);
            }
            
            // The button is disabled before sliding out, so it cannot be confirmed during the
            // animation.
            m_ConfirmButton.interactable = false;
            
            // The immediate path deactivates the background and text without playing the tween.
            if (_hideImmediately)
            {
                m_BackgroundRectTrans.gameObject.SetActive(false);
                m_Msg.gameObject.SetActive(false);
            }            
            else if (mMessageTween.isBackwards)
            {
                mMessageTween.Goto(0);
                mMessageTween.PlayForward();
            }
            
            m_NotificationIcon.SetActive(false);
        }
        
        private void PlayNotifyTween()
        {
            // Fires the vibrate trigger and shows the notification icon; Hide turns the icon off
            // again.
            m_ButtonAnimator.ResetTrigger(BTN_ANI_TRIGGER);
            m_ButtonAnimator.SetTrigger(BTN_ANI_TRIGGER);
            m_NotificationIcon.SetActive(true);
        }
        
        /// <summary>
        /// Text is hidden whenever the background starts resizing, in either direction.
        /// </summary>
        private void OnMessageTweenStart()
        {
            m_Msg.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// After a slide-in, the text is revealed. After a slide-out, the background is deactivated
        /// and the next queued message is checked, which chains the queue.
        /// </summary>
        private void OnMessageTweenComplete()
        {
            if (mMessageTween.isBackwards)
            {
                m_Msg.gameObject.SetActive(true);
            }
            else
            {
                m_BackgroundRectTrans.gameObject.SetActive(false);
                CheckNextMessage();
            }
        }
        
        /// <summary>
        /// Runs the callback of the model's current message, if there is one, then slides out;
        /// finishing that slide-out pulls the next message.
        /// </summary>
        private void OnConfirmButton_Click()
        {
            if (mModel.CurrentData != null)
            {
                mModel.CurrentData.InvokeCallback();
            }
            
            Hide();
        }
        
        /// <summary>
        /// Any earlier timer is cancelled. A time of zero or less starts no timer, so the strip
        /// stays until a confirm, a close event or another Show.
        /// </summary>
        private void SetAutoHide(float _time)
        {
            if (mAutoHide != null)
            {
                StopCoroutine(mAutoHide);
            }
            
            if (_time > 0)
            {
                mAutoHide = StartCoroutine(AutoHide(_time));
            }
        }
        
        private IEnumerator AutoHide(float _time)
        {
            yield return new WaitForSeconds(_time);
            Hide();     
        }
        
        private void Event_CloseNotification()
        {
            Hide();
        }
        
        /// <summary>
        /// Invites skip the queue and the is-playing check, so they are shown straight away.
        /// </summary>
        private void Event_InviteNotification(NotifyData _data)
        {
            m_Msg.text = _data.Message;
            Show();
            SetAutoHide(_data.AutoHideTime);
        }
        
        private void Event_NotifyMessage()
        {
            CheckNextMessage();
        }
        
        /// <summary>
        /// Only vibrates the button and shows the icon; the message strip is not opened.
        /// </summary>
        private void Event_NotifyWithoutMessage()
        {
            PlayNotifyTween();
        }
    }
}
