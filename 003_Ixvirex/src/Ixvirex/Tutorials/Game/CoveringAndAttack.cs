/*
 * Counts tutorial monster deaths from each enable and ends the step once the count reaches
 * m_RequireKillCount.
 */
using Ixvirex.Tutorials;
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class CoveringAndAttack : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;
		[SerializeField]
		int m_RequireKillCount;

		bool mIsCompleted;
		int mKillCount;

		void OnEnable()
		{
			mIsCompleted = false;
			mKillCount = 0;
			TutorialMonsterCore.Event_Death += Event_Death;
		}

		void OnDisable()
		{
			TutorialMonsterCore.Event_Death -= Event_Death;
		}

		void Event_Death(int _rid)
		{
			mKillCount++;
			// Every death counts regardless of _rid; with 3 required, the third death ends the
			// step once.
			if (mKillCount >= m_RequireKillCount && !mIsCompleted)
			{
				mIsCompleted = true;
				m_Main.StepEnd();
			}
		}
	}
}
