/*
 * Plays a team's score-freeze effect through an animation component added at runtime, in sections
 * for the full, two-thirds, one-third and ended stages. The stored state makes a repeated request
 * for the current stage do nothing.
 */
using UnityEngine;

using UnityEngine.UI;

using static Ixvirex.OccupyMode;





public class OccupyFreezeEffectUI : MonoBehaviour

{

	[SerializeField]

	private ScriptableObject m_FreezeEffectAnimation;



	private UltraAnim mAnim;

	private ScoreFreezeState mState;





	// Use this for initialization

	private void Awake ()

	{

		// Without an assigned animation asset, mAnim stays null and every play call only updates
		// the state.
		if ( null != m_FreezeEffectAnimation )

		{

			mAnim = this.gameObject.AddComponent<UltraAnim>();

			mAnim.UpdateAnimFile( m_FreezeEffectAnimation as UltraAnimFile );



			mAnim.enabled = true;

			mAnim.Stop();



			mAnim.OnEnd.AddListener(FreezeAnimation_OnEnd);

		}

	}



	private void OnDestroy()

	{

		if( null != mAnim )

		{

			mAnim.OnEnd.RemoveListener(FreezeAnimation_OnEnd);

		}

	}



	private void FreezeAnimation_OnEnd( UltraAnim _anim , string name)

	{

		// Pauses the animation when a section reaches its end.
		_anim.Pause();

	}



	public void PlayAnimationFullFreeze()

	{

		if( mState != ScoreFreezeState.Full )

		{

			if( mAnim )

			{

				mAnim.PlaySection( "play" , -1 );

			}

			mState = ScoreFreezeState.Full;

		}

	}



	public void PlayAnimationTwoThirdsFreeze()

	{

		if( mState != ScoreFreezeState.TwoThirds )

		{

			if( mAnim )

			{

				mAnim.PlaySection( "step2" , -1 );

			}

			mState = ScoreFreezeState.TwoThirds;

		}

	}



	public void PlayAnimationOneThirdFreeze()

	{

		if (mState != ScoreFreezeState.OneThird)

		{

			if (mAnim)

			{

				mAnim.PlaySection("step3", -1);

			}

			mState = ScoreFreezeState.OneThird;

		}

	}



	public void PlayAnimationEndFreeze()

	{

		if (mState != ScoreFreezeState.None)

		{

			if (mAnim)

			{

				mAnim.PlaySection("step4", -1);

			}

			mState = ScoreFreezeState.None;

		}

	}



	public void Reset()

	{

		// Reset is a state no play method checks for, so any stage requested next will play.
		mState = ScoreFreezeState.Reset;

		if( mAnim )

		{

			mAnim.Stop();

		}

	}



}
