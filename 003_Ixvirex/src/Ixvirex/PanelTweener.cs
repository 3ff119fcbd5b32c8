/*
 * Fades a canvas group's alpha between 0 and 1 with one reusable DOTween tween. The canvas and its
 * raycast blocking are switched on when a fade-in starts and switched off when a fade-out returns
 * to the start. Show and Hide jump the tween to one end and play it toward the other. The tween's
 * direction tells the start and rewind callbacks which way it is running.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Ixvirex
{
	public class PanelTweener
	{
		protected Canvas mCanvas;

		private CanvasGroup mCanvasGroup;

		private DG.Tweening.Tween mShowHideTween;

		public Action Event_OnTweenStart;

		public Action Event_OnTweenEnd;

		private float mDelay;

		public PanelTweener(Canvas _canvas, CanvasGroup _canvasGroup, float _tweenTime = 0.4f, float _delay = 0f)
		{
			mCanvas = _canvas;
			mCanvasGroup = _canvasGroup;
			mDelay = _delay;
			mShowHideTween = DOTween.To(ShowHideTween_Execute, 0f, 1f, _tweenTime).SetDelay(_delay);
			// Auto-kill is off so the tween survives reaching its end and can be replayed by every
			// later Show and Hide.
			mShowHideTween.SetAutoKill(false);
			mShowHideTween.OnPlay(ShowHideTween_OnStart);
			mShowHideTween.OnRewind(ShowHideTween_OnComplete);
			mShowHideTween.isBackwards = false;
			mShowHideTween.Pause();
		}

		~PanelTweener()
		{
			mShowHideTween.Kill();
		}

		public void Show()
		{
			mShowHideTween.SetDelay(mDelay);
			mShowHideTween.Goto(0f, false);
			mShowHideTween.PlayForward();
		}

		public void Hide()
		{
			mShowHideTween.SetDelay(mDelay);
			// Jumping to the full duration first means Hide always fades out from alpha 1, even if
			// it is called during a fade-in.
			mShowHideTween.Goto(mShowHideTween.Duration(false));
			mShowHideTween.PlayBackwards();
		}

		private void ShowHideTween_Execute(float value)
		{
			mCanvasGroup.alpha = value;
		}

		private void ShowHideTween_OnStart()
		{
			if (!mShowHideTween.isBackwards)
			{
				mCanvas.enabled = true;
				mCanvasGroup.blocksRaycasts = true;
			}
			if (Event_OnTweenStart != null)
			{
				Event_OnTweenStart();
			}
		}

		private void ShowHideTween_OnComplete()
		{
			if (mShowHideTween.isBackwards)
			{
				mCanvas.enabled = false;
				mCanvasGroup.blocksRaycasts = false;
			}
			if (Event_OnTweenEnd != null)
			{
				Event_OnTweenEnd();
			}
		}
	}
}
