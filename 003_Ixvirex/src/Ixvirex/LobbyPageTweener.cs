/*
 * Collects position tweens and an optional CanvasGroup fade, then joins them into one DOTween
 * sequence that is kept alive so the base Show plays it forward and Hide plays it backwards.
 * AddTweenPosX, AddTweenPosY and AppendTweenPanel must run before Init. Init joins the collected
 * tweens and parks the sequence at its end, so the page starts fully shown. Sequence callbacks
 * switch the canvas and its input on or off at each end and raise the base class start and end
 * events. The two factory methods build the slide-and-fade and fade-only setups but do not call
 * Init themselves.
 */
namespace Ixvirex
{
    using System;
    using UnityEngine;
    using DG.Tweening;

    public class LobbyPageTweener : PageTweenerBase
    {
        const float DEFAULT_TWEEN_DURATION = 0.4f;
        const float DEFAULT_TWEEN_Y_DELTA = -200;
        const float DEFAULT_TWEEN_Y_END = 0f;

        public bool IsBackwards { get { return mShowTween.isBackwards; } }

        /// <summary>
        /// 增加物件Y軸上的Tween動畫。
        /// </summary>
        /// <param name="_start"> 起始值。</param>
        /// <param name="_end"> 結束值。</param>
        /// <param name="_delay"> 開播延遲。</param>
        public void AddTweenPosY(RectTransform _obj, float _start, float _end, float _delay = 0f)
        {
            // The setter rewrites only the y of anchoredPosition, so an x set elsewhere survives.
            // The tween is only stored here; it joins the sequence when Init runs.
            var moveTween = DOTween.To(value => { var pos = _obj.anchoredPosition; pos.y = value; _obj.anchoredPosition = pos; },
                                         _start ,_end, mTweenDuration).SetDelay(_delay);

            mTweenList.Add(moveTween);
        }
        public void AddTweenPosX(RectTransform _obj, float _start, float _end, float _delay = 0f)
        {
            // Same scheme as AddTweenPosY, but only the x of anchoredPosition is driven.
            var moveTween = DOTween.To(value => { var pos = _obj.anchoredPosition; pos.x = value; _obj.anchoredPosition = pos; },
                                         _start, _end, mTweenDuration).SetDelay(_delay);

            mTweenList.Add(moveTween);
        }

        ///  <summary>
        /// 加上Canvas Group控制整個模型的透明度變化。
        /// </summary>
        public void AppendTweenPanel(Canvas _canvas, CanvasGroup _canvasGroup)
        {
            mCanvas = _canvas;
            mCanvasGroup = _canvasGroup;

	        if (mCanvasGroup != null) {
                // 淡入淡出tween動畫
                mFadeTween = mCanvasGroup.DOFade(1, mTweenDuration).ChangeStartValue(0, -1);

		        // On an empty sequence the fade lands at time 0, and the later Join calls in Init
		        // place the move tweens at that same time, so the slide and the fade run together.
		        mShowTween.Append(mFadeTween);
	        }
        }

        public LobbyPageTweener(float _tweenTime = DEFAULT_TWEEN_DURATION) : base(_tweenTime)
        {
            mShowTween = DOTween.Sequence()
                .OnPlay(ShowHideTween_OnStart)
                .OnComplete(ShowHideTween_OnComplete)
                .OnRewind(ShowHideTween_OnRewind)
                .OnKill(() => { mShowTween = null; })
                .SetAutoKill(false);
            
            mShowTween.isBackwards = false;

            // Registers in the shared static list so PageTweenerBase.KillAll can reach this
            // tweener.
            TweenerLists.Add(this);
        }

        /// <summary>
        /// 將剛剛加入的tween物件一個一個加入Sequence  show  tween中作動畫。
        /// </summary>
        public LobbyPageTweener Init()
        {
            for (var i = 0; i < mTweenList.Count; i++)
            {
                mShowTween.Join(mTweenList[i]);
            }

            // 預設展開設計,所以先往後跑到最後一針並停下.
            mShowTween.Goto(mShowTween.Duration());
            mShowTween.Pause();

            return this;
        }

        void ShowHideTween_OnStart()
        {
            if(mShowTween.isBackwards)
            {
                if(mCanvasGroup != null)
                {
                    // When hiding, input is cut at the start so the page cannot be clicked while
                    // it fades out.
                    mCanvasGroup.interactable = false;
                    mCanvasGroup.blocksRaycasts = false;
                }
            }
            else
            {
                if (mCanvas != null)
                {
                    // When showing, the canvas is enabled before the first frame so the fade-in is
                    // visible.
                    mCanvas.enabled = true;
                }
                if (mCanvasGroup != null)
                {
                    mCanvasGroup.interactable = true;
                    mCanvasGroup.blocksRaycasts = true;
                }
            }

            Event_OnTweenStart();
        }

        void ShowHideTween_OnComplete()
        {
            Event_OnTweenEnd();
        }

        void ShowHideTween_OnRewind()
        {
            if (mCanvas != null)
            {
                // DOTween raises this when playing backwards reaches the start, so the page is
                // fully faded and is switched off here.
                mCanvas.enabled = false;
            }
            if (mCanvasGroup != null)
            {
                mCanvasGroup.interactable = false;
                mCanvasGroup.blocksRaycasts = false;
            }

            Event_OnTweenEnd();
        }

        /// <summary>
        /// 可能表格 或商城或執照或異能
        /// </summary>
        public static LobbyPageTweener CreateClassPanelTweener(Canvas _c, CanvasGroup _g, float _tweenTime = DEFAULT_TWEEN_DURATION)
        {
            var tweener = new LobbyPageTweener(_tweenTime);

            // 一定要有一個，否則raduis將不知道放在哪
            if (_c == null && _g == null)
            {
                return tweener;
            }
          
			// The Canvas's RectTransform is preferred and the group's is the fallback. The panel
			// slides from y -200 to 0 while fading in.
			var rt = _c != null ? _c.GetComponent<RectTransform>() : _g.GetComponent<RectTransform>();
			tweener.AddTweenPosY(rt, DEFAULT_TWEEN_Y_DELTA, DEFAULT_TWEEN_Y_END, 0f);
            tweener.AppendTweenPanel(_c, _g);

            return tweener;
        }

        public static LobbyPageTweener CreateAlphaOnlyTweener(Canvas _c, CanvasGroup _g, float _tweenTime = DEFAULT_TWEEN_DURATION)
        {
            var tweener = new LobbyPageTweener(_tweenTime);

            if (_g == null)
            {
                throw new Exception("這模組的CanvasGroup是必要的!!!");
            }

            // Only _g is required; _c may be null, and the tweener then fades without toggling a
            // canvas.
            tweener.AppendTweenPanel(_c, _g);

            return tweener;
        }
    }
}
