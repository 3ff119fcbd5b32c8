/*
 * Ends the tutorial step when a tutorial monster death leaves none remaining, listening to the
 * death event only while enabled.
 */
using Ixvirex.Tutorials;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class CheckRemainAI : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;

		bool mIsCompleted;

		void OnEnable()
		{
			mIsCompleted = false;
			TutorialMonsterCore.Event_Death += Event_Death;
		}
		
		void OnDisable()
		{
			TutorialMonsterCore.Event_Death -= Event_Death;
		}

		void Event_Death(int _rid)
		{
			// Guards against a second StepEnd from later deaths.
			if (mIsCompleted)
				return;

			int remain = TutorialMonsterCore.GetRemainCount();
			if (remain == 0)
			{
				mIsCompleted = true;
				m_Main.StepEnd();
			}
		}
	}
}
