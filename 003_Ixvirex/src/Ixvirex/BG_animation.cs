/*
 * Grows two background rectangles with a half-second ease-out tween, keeping both tweens paused
 * until DataUpdateMain has a BgLoadUnit and that unit's Wait_co coroutine has finished.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Ixvirex
{
	public class BG_animation : MonoBehaviour {
		[SerializeField]
		private RectTransform m_BackGround_Top;
		[SerializeField]
		private RectTransform m_BackGround_Bottom;

		[SerializeField]
		private DataUpdateMain m_DataUpdateMain;
		
		Tweener mBG_top;
		Tweener mBG_bottom;
		
		// Use this for initialization
		void Start () {
			
			mBG_top = m_BackGround_Top.DOSizeDelta (new Vector2(0,80), 0.5f, false);
			mBG_bottom = m_BackGround_Bottom.DOSizeDelta (new Vector2(0,280), 0.5f, false);
			mBG_top.SetEase (Ease.OutQuad);
			mBG_bottom.SetEase (Ease.OutQuad);
			mBG_bottom.SetAutoKill (true);
			
			mBG_top.Pause ();
			mBG_bottom.Pause ();

			StartCoroutine (this.WaitPlayBGAnim ());

		}

		private IEnumerator WaitPlayBGAnim()
		{
			// BgLoadUnit is assigned elsewhere, so this checks every frame until it exists before
			// waiting on it.
			while(this.m_DataUpdateMain.BgLoadUnit == null)
			{
				yield return null;
			}
			yield return StartCoroutine(this.m_DataUpdateMain.BgLoadUnit.Wait_co ());
			this.mBG_top.Play ();
			this.mBG_bottom.Play ();
		}
	}
}
