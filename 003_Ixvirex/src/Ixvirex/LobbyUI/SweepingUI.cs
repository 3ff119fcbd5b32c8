/*
 * Plays the sweep overlay: Play writes the battle number into the localized title and returns the
 * started coroutine, which unfolds the panel vertically, waits for the frame animation's end event
 * to set mAniDone, then fades out and hides the canvas; Stop cuts this short.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.LobbyUI
{

	/// <summary>
	/// 掃蕩動畫
	/// </summary>
	internal class SweepingUI : MonoBehaviour
	{

		[SerializeField]
		CanvasGroup m_Canvas;

		[SerializeField]
		FrameAnim m_SweepingAni;

		[SerializeField]
		Text m_Title;

		[SerializeField]
		float m_ScaleDuration = 0.3f;


		bool mAniDone;
		public bool AniDone { get { return mAniDone; } }

		
		void Awake()
		{
			m_SweepingAni.OnEnd.AddListener(SweepingAniOnEnd);
		}

		void OnDestroy()
		{
			m_SweepingAni.OnEnd.RemoveListener(SweepingAniOnEnd);
		}


		public YieldInstruction Play(int _battleIndex)
		{
			m_Title.text = string.Format(Localization.Get("介面文字/掃蕩中"), _battleIndex);
			return StartCoroutine(Play_co());
		}

		private System.Collections.IEnumerator Play_co()
		{
			m_Canvas.SetActiveWithAlpha(true);

			transform.localScale = new Vector3(1, 0, 1);
			transform.DOScaleY(1, m_ScaleDuration);

			// Cleared before the section starts, so only this run's end event releases the wait
			// loop below.
			mAniDone = false;
			m_SweepingAni.PlaySection("play", 0);
			while (!mAniDone) { yield return null; }

			yield return m_Canvas.DOFade(0, 0.2f).WaitForCompletion();

			m_Canvas.SetActiveWithAlpha(false);
		}

		void SweepingAniOnEnd(UltraAnim _ani, string _name)
		{
			mAniDone = true;
		}

		/// <summary>
		/// 強制結束動畫
		/// </summary>
		public void Stop()
		{
			m_SweepingAni.Stop();
			m_Canvas.SetActiveWithAlpha(false);
		}
	}
}
