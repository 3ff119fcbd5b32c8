/*
 * Forwards two parameterless public calls to UnityEvents set in the Inspector, one for fade-in and
 * one for fade-out.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.Tutorials.Game
{

	public class MessageAnimationCallback : MonoBehaviour
	{
		[System.Serializable]
		public class AnimationCompleted : UnityEvent { }

		[SerializeField]
		AnimationCompleted m_FadeInCallback;
		[SerializeField]
		AnimationCompleted m_FadeOutCallback;
		
		public void FadeInCallBack()
		{
			m_FadeInCallback.Invoke();
		}

		public void FadeOutCallback()
		{
			m_FadeOutCallback.Invoke();
		}
	}
}
