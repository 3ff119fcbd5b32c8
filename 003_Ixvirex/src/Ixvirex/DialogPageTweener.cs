/*
 * Shows or hides a dialog page with one paused DOTween sequence. The sequence fades a CanvasGroup,
 * fades a background image, and slides the window background and the content in from opposite
 * sides. The constructor creates the empty sequence and registers the tweener. Init must then be
 * called with the canvas and canvas group: it appends the fade and slide tweens, jumps to the end
 * and pauses. Forward play turns the canvas and input on, and rewinding to the start turns them
 * off; completion and rewind both raise the base end event.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class DialogPageTweener : PageTweenerBase
    {
        private const float DEFAULT_TWEEN_DURATION = 0.2f;

        private Image m_BackgroundImage;
        private RectTransform m_WindowsBG;
        private RectTransform m_Content;

        /// <summary>
        /// The duration defaults to 0.2 seconds. The sequence holds no tweens until Init appends
        /// them.
        /// </summary>
        public DialogPageTweener(Image _bgImage, RectTransform _windowBG, RectTransform _content, float _tweenTime = DEFAULT_TWEEN_DURATION) : base(_tweenTime)
        {
            m_BackgroundImage = _bgImage;
            m_WindowsBG = _windowBG;
            m_Content = _content;

            mShowTween = DOTween.Sequence()
                      .OnPlay(new TweenCallback(ShowHideTween_OnStart))
                      .OnComplete(ShowTween_OnComplete)
                      .OnRewind(ShowHideTween_OnRewind)
                      .SetAutoKill(false)
                      .Pause();
            // SetAutoKill(false) above keeps the sequence alive after it completes, so the same
            // instance can be played forward to show and backward to hide.
            mShowTween.isBackwards = false;

            TweenerLists.Add(this);
        }

        public bool IsBackwards
        {
            // True while the shared sequence runs in reverse, which is the hiding direction.
            get { return mShowTween.isBackwards; }
        }

        public void Init(Canvas _canvas, CanvasGroup _canvasGroup)
        {
            // Both components are required; if either is null the sequence stays empty and no fade
            // or slide is added.
            if (_canvas == null || _canvasGroup == null)
            {
                DebugHelper.LogError("dialog page需要有canvas及canvas group !!");
                return;
            }

            mCanvas = _canvas;
            mCanvasGroup = _canvasGroup;

            mFadeTween = mCanvasGroup.DOFade(1, mTweenDuration)
                .ChangeStartValue(0f);
            mShowTween.Append(mFadeTween);

            // This 0-to-1 value tween drives the background alpha and the slide offset in
            // ShowHideTween_OnExecute over the same duration as the fade.
            mTweenList.Add(DOTween.To(ShowHideTween_OnExecute, 0f, 1f, mTweenDuration));

            // Each tween in mTweenList is joined at the start of the sequence, so it runs in
            // parallel with the fade.
            for (int i = 0, _maxCount = mTweenList.Count; i < _maxCount; i++)
            {
                mShowTween.Join(mTweenList[i]);
            }

            // Jumping to the end leaves the page in its shown state: alpha 1 and a horizontal
            // offset of 0.
            mShowTween.Goto(mShowTween.Duration());
            mShowTween.Pause();
        }

        private void ShowHideTween_OnExecute(float value)
        {
            m_BackgroundImage.canvasRenderer.SetAlpha(value);

            // A value of 1 gives offset 0, 0.5 gives 1024 and 0 gives 2048. The window background
            // moves right by this amount and the content moves left by the same amount.
            value = (1f - value) * 2048f;

            var _position = m_WindowsBG.anchoredPosition;
            _position.x = value;
            m_WindowsBG.anchoredPosition = _position;

            _position = m_Content.anchoredPosition;
            _position.x = -value;
            m_Content.anchoredPosition = _position;
        }

        private void ShowHideTween_OnStart()
        {
            // Only forward play enables the canvas and input; backward play leaves them on until
            // the rewind callback.
            if (!mShowTween.isBackwards)
            {
                if (mCanvas != null)
                    mCanvas.enabled = true;

                if (mCanvasGroup != null)
                {
                    mCanvasGroup.interactable = true;
                    mCanvasGroup.blocksRaycasts = true;
                }
            }
            Event_OnTweenStart();
        }

        private void ShowTween_OnComplete()
        {
            Event_OnTweenEnd();
        }

        /// <summary>
        /// Runs when the sequence rewinds to its start after a hide. It disables the canvas and
        /// input before raising the end event.
        /// </summary>
        private void ShowHideTween_OnRewind()
        {
            if (mCanvas != null)
                mCanvas.enabled = false;

            if (mCanvasGroup != null)
            {
                mCanvasGroup.interactable = false;
                mCanvasGroup.blocksRaycasts = false;
            }
            Event_OnTweenEnd();
        }
    }
}
