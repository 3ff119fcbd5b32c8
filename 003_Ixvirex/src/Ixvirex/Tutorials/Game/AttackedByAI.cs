/*
 * Ends the tutorial step two seconds after each enable, without checking any game state.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class AttackedByAI : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		void OnEnable()
		{
			this.StartCoroutine(Test());
		}

		IEnumerator Test()
		{
			yield return new WaitForSeconds(2f);

			m_Main.StepEnd();
		}
	}
}
