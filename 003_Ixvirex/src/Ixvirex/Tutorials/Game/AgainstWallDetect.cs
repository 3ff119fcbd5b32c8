/*
 * Opens the against-wall tip on enable and checks the local player's frame status every three
 * frames; once IsAgainst is set it ends the tutorial step and closes the tip.
 */
using Ixvirex.Tutorials;
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class AgainstWallDetect : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		void Awake()
		{

		}

		void OnEnable()
		{
			TutorialStageManager.Instance.OpenAgainstTip();
			this.StartCoroutine(Detecting());
		}


		IEnumerator Detecting()
		{
			while (true)
			{
				int i = 0;
				while(i < 3)
				{
					yield return null;
					i++;
				}
				var status = MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID];
				if (status.Frame.IsAgainst)
				{
					m_Main.StepEnd();
					TutorialStageManager.Instance.CloseAgainstTip();
					yield break;
				}
			}
		}
	}
}
