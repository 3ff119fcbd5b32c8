/*
 * Shows one floating damage number. Open sets the color and text, places the hint, tweens it 150
 * units up over 2 s and starts a 2 s countdown. When the countdown ends, it calls Callback and
 * then hides itself, which lets an owner such as DamageMonitor put it back in its pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Ixvirex;

namespace LocalDebug
{
	public class DamageHint : MonoBehaviour
	{
		public System.Action<DamageHint> Callback;

		[SerializeField]
		private Text m_Target = null;
		[SerializeField]
		private RectTransform m_RectTrans = null;

		private readonly Color mHealColor = Color.green;
		private readonly Color mInjuredColor = Color.white;
		private readonly Color mHeadShotColor = Color.red;
		private readonly Color mCriticalColor = Color.yellow;

		public void Open(float _value, Vector2 _pos, emHitType _hitType)
		{
			m_Target.color = GetColor(_value, _hitType);
			string _hitText = string.Empty;
			// Only critical and head-shot hits get a text prefix; other hit types show just the
			// number.
			switch(_hitType) {
				case emHitType.Critical:
					_hitText = "爆擊 ";
					break;
				case emHitType.HeadShot:
					_hitText = "爆頭 ";
					break;
			}
			m_Target.text = _hitText + _value.ToString();

			gameObject.SetActive(true);

			m_RectTrans.SetPositionOfPivot(_pos);
			float _posY = _pos.y + 150;
			m_RectTrans.DOAnchorPosY(_posY, 2);

			StartCoroutine(Countdown());
		}

		public void Close()
		{
			StopCoroutine(Countdown());
			gameObject.SetActive(false);
		}

		private IEnumerator Countdown()
		{
			yield return new WaitForSeconds(2);
			// Callback runs before Close, so the owner gets the hint back while it is still
			// active.
			if(Callback != null) {
				Callback(this);
			}
			Close();
		}

		/// <summary>
		/// Positive values mean healing and show green. Negative values are colored by hit type.
		/// Zero shows gray.
		/// </summary>
		private Color GetColor(float _value, emHitType _hitType)
		{
			if(_value > 0) {
				return mHealColor;
			}
			else if(_value < 0) {
				switch(_hitType) {
					case emHitType.HeadShot:
						return mHeadShotColor;
					case emHitType.Critical:
						return mCriticalColor;
					default:
						return mInjuredColor;
				}
			}

			return Color.gray;
		}
	}
}
