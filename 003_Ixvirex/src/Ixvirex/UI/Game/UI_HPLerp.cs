/*
 * Animates an HP bar's fill toward the value given to SetHP. The coroutine runs on a MonoBehaviour
 * supplied by the caller, and below 30% fill the bar switches to a low-HP color and plays an
 * optional sequence.
 */
using Ixvirex.Game;

using System.Collections;

using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;



namespace Ixvirex.UI.Game

{

	public class UI_HPLerp

	{
		


		private Image mHP;

		private MonoBehaviour mProcessMono;

		private Color mNormalColor = Color.white;

		private Color mLowHPColor = Color.red;



		private Coroutine mLerpCo;



		private float mLerpSpeed = 1.5f;

		private float mTargetHP;


		
		private Sequence mLowHPTweener = null;

		

		public UI_HPLerp( Image _hpImage , MonoBehaviour _mono )

		{

			this.mHP = _hpImage;

			this.mProcessMono = _mono;

			// The image's starting color is kept for restoring when HP rises above the low
			// threshold.
			this.mNormalColor = _hpImage.color;

		}



		public Image HP {

			get {

				return mHP;

			}

		}



		public void SetHP( float _hp )

		{

			mTargetHP = _hp;

			if( mLerpCo != null )

			{

				return;

			}



			mProcessMono.StartCoroutine( LerpHP() );

		}



		public void SetLerpSpeed( float _speed )

		{

			mLerpSpeed = _speed;

		}



		public void SetLowHPAnim( Sequence _lowHPAnim )

		{

			mLowHPTweener = _lowHPAnim;

		}



		private IEnumerator LerpHP()

		{

			// Eases by a fraction of the remaining gap each frame. Example: fill 1, target 0.5,
			// speed 1.5 and a 0.02 s frame give 0.985. The loop ends once within 0.001 of the
			// target, and the target is re-read every frame.
			while( Mathf.Abs( mHP.fillAmount - mTargetHP ) >= 0.001f )

			{

				mHP.fillAmount = Mathf.Lerp( mHP.fillAmount , mTargetHP , mLerpSpeed * Time.deltaTime );



				CheckLowHP();



				yield return null;

			}



			mLerpCo = null;

		}



		/// <summary>
		/// Does nothing unless a sequence was given through SetLowHPAnim. The IsPlaying checks make
		/// each color switch and restart happen once per crossing of 0.3, not on every frame.
		/// </summary>
		private void CheckLowHP()

		{

			if( mLowHPTweener == null )

			{

				return;

			}



			//血量低於30% 且 沒有正在進行低血量動畫

			if( mHP.fillAmount <= 0.3f && !mLowHPTweener.IsPlaying() )

			{

				mHP.color = mLowHPColor;

				mLowHPTweener.Restart();

			}

			else if( mHP.fillAmount > 0.3f && mLowHPTweener.IsPlaying() )

			{

				mHP.color = mNormalColor;

				mLowHPTweener.Pause();

			}

		}

	}

}
