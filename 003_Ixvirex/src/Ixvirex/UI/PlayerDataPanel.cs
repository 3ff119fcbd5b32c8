/*
 * One player slot on the loading screen. It holds public references that the loading panel writes
 * into, plus a ready animation. Awake clears the name and hides the slot, so it stays hidden until
 * Show is called. Ready plays ReadyTweener, which tweens the rect size and, on each update, fades
 * the image alpha along a straight line over the same duration.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Ixvirex.UI
{
	internal class PlayerDataPanel : MonoBehaviour
	{
		public GameObject Root;
		public GameObject MyTip;
		public RawImage   RoleImage;
		public RawImage   RoleBackground;
		public Text       RoleName;
		public Text       RoleForce;
		public Image      LoadProgress;
		public GameObject LoadRoot;
		public GameObject ReadyRoot;
		[SerializeField] ReadyTweener m_ReadyTweener = null;
		
		void Awake()
		{
			RoleName.text = string.Empty;
			gameObject.SetActive(false);
		}
		
		public void Show()
		{
			gameObject.SetActive(true);
		}
		
		public void Ready()
		{
			m_ReadyTweener.Play();
		}
		
		[System.Serializable]
		class ReadyTweener
		{
			[SerializeField] RectTransform m_RectTrans = null;
			[SerializeField] Vector2 m_FromSizeDelta = Vector2.zero;
			[SerializeField] Vector2 m_ToSizeDelta = Vector2.zero;
			[SerializeField] float m_FromAlpha;
			[SerializeField] float m_ToAlpha = 1.0f;
			[SerializeField] float m_Duration = 1.0f;
			[SerializeField] RawImage m_Image = null;
			Tweener mSizeTweener;
			float mStartTime;
			
			public void Play()
			{
				// Resets the size before tweening so that every replay starts from the same size.
				m_RectTrans.sizeDelta = m_FromSizeDelta;

				mSizeTweener = m_RectTrans.DOSizeDelta(m_ToSizeDelta, m_Duration, false);	
				mSizeTweener.OnStart(OnSizeTweenerStart);
				mSizeTweener.OnUpdate(OnSizeTweenerUpdate);
				mSizeTweener.OnComplete(OnSizeTweenerComplete);
				mSizeTweener.Play();
			}
			
			void OnSizeTweenerStart()
			{
				mStartTime = Time.time;
				m_Image.color = new Color(1.0f, 1.0f, 1.0f, m_FromAlpha);
			}
			
			void OnSizeTweenerUpdate()
			{
				float progress = Time.time - mStartTime;
				// A zero duration counts as done at once, which avoids dividing by zero.
				float percent = m_Duration != 0f ? (progress / m_Duration) : 1f;
				// Example: from 0, to 1, duration 1 and 0.25 s elapsed gives alpha 0.25. The
				// percent is not clamped, so a late frame can overshoot.
				float next_alpha = m_FromAlpha - ((m_FromAlpha - m_ToAlpha) * percent);
				m_Image.color = new Color(1.0f, 1.0f, 1.0f, next_alpha);
			}
			
			void OnSizeTweenerComplete()
			{
				// Sets the exact final alpha, since the time-based updates may stop short of it or
				// pass it.
				m_Image.color = new Color(1.0f, 1.0f, 1.0f, m_ToAlpha);
			}
		}
	}
}
