/*
 * Fades the loading panel in and out with one reusable DOTween tween that drives the CanvasGroup
 * alpha from 0 to 1. Show plays the tween forward and Hide plays it backwards, and the tween's
 * callbacks turn the Canvas on when a forward play starts and off when a backward play finishes.
 */
using Ixvirex.UI.Lobby.Leaderboard;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	[AddComponentMenu("GunsRush/UI/Lobby/Loading/LoadingPanel")]
	public class LoadingPanel : PanelEx
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		//動畫
		private Tween mShowHideTween;

		protected override void Awake()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.alpha = 0;
			// The tween is paused and kept alive after it completes, so Show and Hide can replay
			// the same 0.4-second alpha ramp in either direction.
			mShowHideTween = DOTween.To(ShowHideTween_Execute, 0, 1, 0.4f);
			mShowHideTween.OnPlay(ShowHideTween_Started);
			mShowHideTween.OnRewind(ShowHideTween_Completed);
			mShowHideTween.SetAutoKill(false);
			mShowHideTween.Pause();
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			mShowHideTween.Kill(false);
			mShowHideTween = null;
		}

		private void ShowHideTween_Started()
		{
			if (!mShowHideTween.isBackwards)
			{
				m_Canvas.enabled = true;
			}
		}
		private void ShowHideTween_Completed()
		{
			// Disables the canvas only when rewinding finishes while playing backwards.
			if (mShowHideTween.isBackwards)
			{
				m_Canvas.enabled = false;
			}
		}
		private void ShowHideTween_Execute(float value)
		{
			m_CanvasGroup.alpha = value;
		}

		private void BlockingBack()
		{
		}

		public override void Show(params object[] args)
		{
			// Jumping to time 0 first makes the fade start from alpha 0 even if a Hide was still
			// running.
			mShowHideTween.Goto(0, false);
			mShowHideTween.PlayForward();

			GlobalBack.AddListener(BlockingBack);
		}

		public override void Hide()
		{
			// Jumping to the full duration makes the fade-out start from alpha 1, so the rewind
			// ends at 0 and the rewind callback disables the canvas.
			mShowHideTween.Goto(mShowHideTween.Duration(false), false);
			mShowHideTween.PlayBackwards();

			GlobalBack.RemoveListener(BlockingBack);
		}
	}
}
