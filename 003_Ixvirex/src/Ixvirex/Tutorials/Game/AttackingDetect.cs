/*
 * Logs the remaining tutorial monster count on enable, then checks it every ten frames and ends
 * the step once it reaches zero.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class AttackingDetect : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		void OnEnable()
		{
			DebugHelper.LogFormat("開始檢查敵人數量,目前:{0}", TutorialMonsterCore.GetRemainCount());
			this.StartCoroutine(Detecting());
		}


		IEnumerator Detecting()
		{
			while(true)
			{
				int i = 0;
				while (i < 10)
				{
					yield return null;
					i++;
				}

				// 0:全滅
				if (TutorialMonsterCore.GetRemainCount() == 0)
				{
					break;
				}
			}

			DebugHelper.Log("敵人全部殲滅");
			m_Main.StepEnd();
		}
	}
}
