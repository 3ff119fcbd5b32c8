/*
 * Ends the tutorial step once the local player is at least one unit from its position at enable,
 * checked every three frames.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class MovingDetect : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		Transform mRoleTrans;
		Vector3 mStartPos;

		void Awake()
		{
			mRoleTrans = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerObj(MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID).transform;
		}

		void OnEnable()
		{
			mStartPos = mRoleTrans.position;
			this.StartCoroutine(Detecting());
		}


		IEnumerator Detecting()
		{
			while (true)
			{
				int i = 0;
				while (i < 3)
				{
					yield return null;
					i++;
				}

				// A move of (0.6, 0, 0.8) gives a squared length of exactly 1 and passes.
				if ((mRoleTrans.position - mStartPos).sqrMagnitude >= 1f)
				{
					m_Main.StepEnd();
					yield break;
				}
			}
		}
	}
}
