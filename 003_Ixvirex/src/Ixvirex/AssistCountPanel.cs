/*
 * Plays a one-shot assist banner: a paused, reusable DOTween sequence built in Awake slides two
 * background halves in from 280 units apart, pops in a hand print and an assist image, and after a
 * two second delay fades and lifts them away. In Start the panel borrows the kill count panel's
 * message queue, so an assist that arrives while either panel is animating is queued instead of
 * played. When the sequence completes, one queued message is popped and sent to the kill panel or
 * replayed here, so kill and assist notices play one after another.
 */
using DG.Tweening;
using Ixvirex.UI.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [AddComponentMenu("GunsRush/UI/Game/KillCount/AssistCountPanel")]
    public class AssistCountPanel : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Starting horizontal distance of each background half; the background tween runs this
        /// down to 0 so the two halves meet at the center.
        /// </summary>
        private const float BACKGROUND_IMAGE_OFFSET = 280;

        private const float TWEEN_DURATION = 0.3f;
        /// <summary>
        /// Delay before both hide tweens. Because they are joined rather than appended, it is
        /// measured from the start of the sequence.
        /// </summary>
        private const float PENDING_HIDE_DURATION = 2;

        #endregion


        #region Inspector Setting

        [SerializeField]
        private Image m_LeftBackgroundImage;

        [SerializeField]
        private Image m_RightBackgroundImage;

        [SerializeField]
        private Image m_HandPrintImage;

        [SerializeField]
        private Image m_AssistImages;

        [SerializeField]
        private KillCountPanel m_KillPanel;

        #endregion


        #region Properties

        /// <summary>
        /// Reads mShowTween directly, so it is only valid after Awake has built the sequence and
        /// before OnDestroy clears it.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return mShowTween.IsPlaying();
            }
        }

        /// <summary>
        /// Built once and replayed with Restart for every assist. Auto-kill is off, so it is only
        /// killed in OnDestroy.
        /// </summary>
        private Sequence mShowTween;
        
        /// <summary>
        /// Taken from the kill panel in Start and shared with it. It stays null until Start runs.
        /// </summary>
        private UIMsgQueue mMsgQueue;

        #endregion


        #region UnityMono Functions

        private void Awake()
        {
            // Every tween is joined at time zero. Only the hide tweens' 2 second delay separates
            // showing from hiding, so the sequence lasts about 2.3 seconds.
            Tween backgroundImageTween = DOTween.To(BackgroundShowTween_Execute, BACKGROUND_IMAGE_OFFSET, 0, 0.1f);
            // OutBack overshoots past 1 near the end, so the assist image briefly scales a little
            // below 1 and gets an alpha above 1 before settling.
            Tween assistTween = DOTween.To(AssistShowTween_Execute, 0, 1, TWEEN_DURATION).SetEase(Ease.OutBack);
            Tween handPrintTween = DOTween.To(HandPrintShowTween_Execute, 0, 1, 0.1f);
            // Joined at time zero with a 2 second delay, so it runs from 2.0 s to 2.3 s of the
            // sequence.
            Tween handPrintHideTween = DOTween.To(HandPrintHideTween_Execute, 0, 1, TWEEN_DURATION).SetDelay(PENDING_HIDE_DURATION);
            Tween assistHideTween = DOTween.To(AssistHideTween_Execute, 0, 1, TWEEN_DURATION).SetDelay(PENDING_HIDE_DURATION);

            mShowTween = DOTween.Sequence();

            mShowTween.Append(backgroundImageTween);
            mShowTween.Join(handPrintTween);
            mShowTween.Join(assistTween);
            mShowTween.Join(handPrintHideTween);
            mShowTween.Join(assistHideTween);

            mShowTween.OnPlay(ShowTween_Started);
            mShowTween.OnComplete(ShowTween_Completed);

            // Auto-kill is off and the sequence starts paused. It survives completion and plays
            // only when ShowAssistCount restarts it.
            mShowTween.SetAutoKill(false);
            mShowTween.Pause();

            // The images stay hidden until ShowTween_Started enables them.
            m_LeftBackgroundImage.enabled = false;
            m_RightBackgroundImage.enabled = false;
            m_HandPrintImage.enabled = false;
            m_AssistImages.enabled = false;

            // Subscribed here and removed in OnDestroy, together with killing the sequence.
            CharacterStatus.Event_UserAssist += ShowAssistCount;
        }

        private void Start()
        {
            mMsgQueue = m_KillPanel.MsgQueue;
        }

        private void OnDestroy()
        {
            CharacterStatus.Event_UserAssist -= ShowAssistCount;
            mShowTween.Kill();
            mShowTween = null;
        }

        #endregion


        #region DOTween Functions

        private void BackgroundShowTween_Execute(float value)
        {
            // Mirrors the two halves. At value 280 the left half sits at x = -280 and the right
            // half at x = 280, and both reach 0 at the end.
            m_LeftBackgroundImage.rectTransform.anchoredPosition = new Vector2(-value, 0);
            m_RightBackgroundImage.rectTransform.anchoredPosition = new Vector2(value, 0);
        }

        private void HandPrintShowTween_Execute(float value)
        {
            m_HandPrintImage.rectTransform.localScale = new Vector3(value, value, 1);
        }

        private void AssistShowTween_Execute(float value)
        {
            // Scale shrinks from 1.5 at value 0 to 1.0 at value 1 while alpha rises from 0 to 1.
            // For example, value 0.5 gives scale 1.25 and alpha 0.5. The RGB part is copied from
            // the hand print image's color.
            float scaleFactor = 1.5f - 0.5f * value;
            Color alphaColor = m_HandPrintImage.color;
            alphaColor.a = value;

            m_AssistImages.rectTransform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
            m_AssistImages.color = alphaColor;
        }

        private void HandPrintHideTween_Execute(float value)
        {
            Color alphaColor = m_HandPrintImage.color;
            alphaColor.a = 1 - value;
            
            // Grows from scale 1 at value 0 to 2.5 at value 1 while alpha falls from 1 to 0.
            float scaleFactor = 1.5f * value + 1;
            
            m_HandPrintImage.color = alphaColor;
            m_HandPrintImage.rectTransform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
        }

        private void AssistHideTween_Execute(float value)
        {
            // Lifts the assist image and both backgrounds up to 64 units together, which also sets
            // the backgrounds' x back to 0. Alpha is half of 1 - value, so at value 0 the images
            // drop straight from full opacity to 0.5, then fade to 0.
            Vector2 offsetPosition = new Vector2(0, 64 * value);
            float alphaValue = 1 - value;
            Color alphaColor = m_AssistImages.color;
            alphaColor.a = alphaValue * 0.5f;

            m_AssistImages.color = alphaColor;
            m_AssistImages.rectTransform.anchoredPosition = offsetPosition;
            m_LeftBackgroundImage.rectTransform.anchoredPosition = offsetPosition;
            m_LeftBackgroundImage.color = alphaColor;
            m_RightBackgroundImage.rectTransform.anchoredPosition = offsetPosition;
            m_RightBackgroundImage.color = alphaColor;
        }

        private void ShowTween_Started()
        {
            // Background
            m_LeftBackgroundImage.enabled = true;
            // Resets every visual at the start of a play, because the previous run left them
            // faded, scaled and offset.
            m_LeftBackgroundImage.color = Color.white;

            m_RightBackgroundImage.enabled = true;
            m_RightBackgroundImage.color = Color.white;
            
            // HandPrint
            m_HandPrintImage.enabled = true;
            m_HandPrintImage.color = Color.white;
            m_HandPrintImage.rectTransform.localScale = Vector3.one;

            // Assist
            m_AssistImages.enabled = true;
            m_AssistImages.color = Color.white;
            // Only z differs from 1 here. The first update of the assist tween sets x and y to
            // 1.5.
            m_AssistImages.rectTransform.localScale = new Vector3(1, 1, 1.5f);
            m_AssistImages.rectTransform.anchoredPosition = Vector2.zero;
        }

        private void ShowTween_Completed()
        {
            // Nothing is popped unless the queue reports IsShowingMsg.
            if (!mMsgQueue.IsShowingMsg)
            {
                return;
            }

            // An Assist message replays this panel, which may queue it again if the kill panel is
            // still playing. Types other than Kill and Assist are dropped.
            UIMessage msg = mMsgQueue.Pop();

            switch (msg.Type)
            {
                case MsgType.Kill:
                    m_KillPanel.ShowKillCount(msg.Count, msg.HeadShot);
                    break;

                case MsgType.Assist:
                    ShowAssistCount();
                    break;

                default:
                    break;
            }
        }

        #endregion


        #region Public Functions

        public void ShowAssistCount()
        {
            // While either panel is animating, the assist is queued with count 0 and no head shot,
            // and is played later from a completion callback.
            if (mShowTween.IsPlaying() || m_KillPanel.IsPlaying)
            {
                mMsgQueue.Enqueue(MsgType.Assist, 0, false);

                return;
            }

            PlayKillSound();
            // Restart(true) rewinds to the beginning and plays again, including the delays.
            mShowTween.Restart(true);
        }

        #endregion


        #region Misc Functions

        private void PlayKillSound()
        {
            // Without an audio mixer instance the animation still plays, just silently.
            if (AudioMixerManager.Instance == null)
            {
                return;
            }

            string soundName = "assist_05";

            AudioMixerManager.Instance.PlaySound(Vector3.zero, null, soundName, "sound/game_sound", "voice", false);
        }

        #endregion
    }
}
