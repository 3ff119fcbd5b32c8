/*
 * Checks the local player's frame status every three frames after enable and ends the tutorial
 * step the first time IsCrouch is set.
 */
using Ixvirex.Tutorials;
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class CrouchingDetect : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		void OnEnable()
		{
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

				var status = MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID];
				if (status.Frame.IsCrouch)
				{
					m_Main.StepEnd();
					yield break;
				}
			}
		}
	}
}
