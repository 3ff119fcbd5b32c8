/*
 * Mirrors the mission list panel's filtered missions into a fixed set of guide cells, and
 * completes on ClientData's OnMissionListUpdated or Socket_GetRewardFailed event. Show subscribes
 * to both events, and OnGetReward and Hide remove them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.UI.Lobby.Mission.DailyMission;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_MissionAchievement : MonoBehaviour
	{
		public Action StepCompleted;
		[SerializeField] MissionListCellView[] m_Cells = new MissionListCellView[0];

		MissionListPanel m_MissionListPanel;

		void Awake()
		{
			// Found once in Awake; Show reads its FilteredMissionData, so the panel must already
			// exist in the scene.
			m_MissionListPanel = FindObjectOfType<MissionListPanel>();
			for (int c = 0; c < m_Cells.Length; c++)
			{
				MissionListCellView cell = m_Cells[c];
				cell.InitIconLoader(this);
			}
		}

		void OnDestroy()
		{
			ClientData.Instance.OnMissionListUpdated -= OnGetReward;
			ClientData.Instance.Socket_GetRewardFailed -= OnGetReward;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			OnMissionListUpdated();
		}

		public void Hide()
		{
			ClientData.Instance.OnMissionListUpdated -= OnGetReward;
			ClientData.Instance.Socket_GetRewardFailed -= OnGetReward;
			gameObject.SetActive(false);
		}

		void OnMissionListUpdated()
		{
			ClientData.Instance.OnMissionListUpdated += OnGetReward;
			ClientData.Instance.Socket_GetRewardFailed += OnGetReward;

			List<MissionListPanel.CellData> data = (m_MissionListPanel.FilteredMissionData);

			int dataCount = data.Count;

			// Cells beyond the data count are hidden: with 3 cells and 2 missions, cells 0 and 1
			// get data and cell 2 is deactivated.
			for (int c = 0; c < m_Cells.Length; c++)
			{
				MissionListCellView cell = m_Cells[c];

				if (c < dataCount)
				{
					cell.SetMissionData(data[c]);
					cell.gameObject.SetActive(true);
				}
				else
				{
					cell.gameObject.SetActive(false);
				}
			}
		}

		void OnGetReward()
		{
			ClientData.Instance.OnMissionListUpdated -= OnGetReward;

			if (StepCompleted != null)
			{
				StepCompleted();
			}

			Hide();
		}
	}
}
