/*
 * Runs the mission guide as two steps: the main step, then the achievement list after switching to
 * the achievement mission page. GlobalBack listeners are saved in Show and restored in Hide, which
 * runs once the reward step completes.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_Mission_StepByStep : MonoBehaviour
	{
		[SerializeField] Canvas m_Canvas;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] GameObject m_Background;
		[SerializeField] ArrowTip m_StepTip;

		[SerializeField] BeginnerGuide_MissionMain m_MissionMain;
		[SerializeField] BeginnerGuide_MissionAchievement m_Achievement;

		bool mIsDataUpdated;
		bool mIsTweened;

		void Awake()
		{
			m_MissionMain.StepCompleted = StepCompleted_MissionMain;
			m_Achievement.StepCompleted = StepCompleted_GotReward;
		}

		public void Show()
		{
			GlobalBack.SaveAllListeners();
			m_Canvas.enabled = true;
			m_CanvasGroup.SetActiveWithAlpha(true);
			m_Background.SetActive(true);
			m_MissionMain.Show();

			m_StepTip.Load(TutorialStep.BeginnerGuide_Mission_GoTo_Achievement);
		}

		void Hide()
		{
			GlobalBack.RestoreAllListeners();
			m_Canvas.enabled = false;
			m_CanvasGroup.SetActiveWithAlpha(false);
			m_MissionMain.Hide();
			m_Achievement.Hide();
			m_StepTip.Close();
			m_Background.SetActive(false);
		}

		/// <summary>
		/// The 0.4 second wait sits between the page switch and the achievement step, which copies
		/// the mission list panel's filtered data when shown.
		/// </summary>
		IEnumerator DelayToShowMissionList()
		{
			yield return new WaitForSeconds(0.4f);
			mIsTweened = true;
			ShowAchievement();
		}

		void ShowAchievement()
		{
			// mIsTweened is cleared when the main step completes and set only after the delay, so
			// the achievement step cannot open early.
			if (!mIsTweened)
			{
				return;
			}
			m_Achievement.Show();
			m_StepTip.Load(TutorialStep.BeginnerGuide_Mission_Get_Achievement_Reward);
		}

		void StepCompleted_MissionMain()
		{
			mIsTweened = false;
			m_StepTip.Close();

			Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MissionList, MissionType.Archivement);
			StartCoroutine(DelayToShowMissionList());
		}

		void StepCompleted_GotReward()
		{
			BeginnerGuideModel.BeginnerGuideCompleted(LobbyPage.Mission);
			Hide();
		}
	}
}
