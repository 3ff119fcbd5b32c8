/*
 * Shows the first mission-guide step: localized achievement text and a count of completed
 * achievement missions, with the tip object visible only when that count is above zero. Clicking
 * the button raises StepCompleted and then hides the step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_MissionMain : MonoBehaviour
	{
		[SerializeField] Button m_Button;
		[SerializeField] GameObject m_AchievementTip;
		[SerializeField] Text m_AchievementCount;
		[SerializeField] Text m_AchievementTitle;
		[SerializeField] Text m_AchievementDescription;

		public Action StepCompleted;

		void Awake()
		{
			m_Button.onClick.AddListener(OnButton_Click);
		}

		void OnDestroy()
		{
			m_Button.onClick.RemoveListener(OnButton_Click);
		}

		public void Show()
		{
			m_AchievementTitle.text = Localization.Get("任務/介面訊息06");
			m_AchievementDescription.text = Localization.Get("任務/介面訊息07");
			CheckCompletedCount();

			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Walks every mission in the Data.Mission table and skips any that ClientData has no entry
		/// for. It counts those in Complete state whose 任務類型 casts to MissionType.Archivement. For
		/// example, two complete achievements and one complete mission of another type give 2.
		/// </summary>
		void CheckCompletedCount()
		{
			int completedCount = 0;
			MissionData mission;
			Dictionary<string, MissionData> missions = ClientData.Instance.Missions;
			foreach (KeyValuePair<string, Data_Mission> pair in Data.Mission.rawData)
			{
				if (!missions.TryGetValue(pair.Value.Id, out mission))
				{
					continue;
				}

				if (mission.State == MissionState.Complete)
				{
					MissionType type = (MissionType)pair.Value.任務類型;
					if (type != MissionType.Archivement)
					{
						continue;
					}
					completedCount++;
				}
			}

			m_AchievementCount.text = completedCount.ToString();
			m_AchievementTip.SetActive(completedCount > 0);
		}

		void OnButton_Click()
		{
			if (StepCompleted != null)
			{
				StepCompleted();
			}

			Hide();
		}
	}
}
