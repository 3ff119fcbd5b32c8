/*
 * Adjusts the stage info HUD for occupy mode.
 */
using UnityEngine;

using UnityEngine.UI;


public class StageInfoUICoordinator : MonoBehaviour
{
	[SerializeField]
	private RectTransform m_ScoreAllyRoot;

	[SerializeField]
	private RectTransform m_ScoreEnemyRoot;

	[SerializeField]
	private GameObject m_TimeObj;





	/// <summary>
	/// Moves both score roots to a y of -36 while keeping their x, then hides the time display.
	/// Each root is skipped when unassigned; the time object has no null check.
	/// </summary>
	public void OccupyStyle()
	{
		if( null != m_ScoreAllyRoot )
		{
			Vector2 anchoredPos = m_ScoreAllyRoot.anchoredPosition;
			anchoredPos.y = -36.0f;
			m_ScoreAllyRoot.anchoredPosition = anchoredPos;
		}

		if( null != m_ScoreEnemyRoot )
		{
			Vector2 anchoredPos = m_ScoreEnemyRoot.anchoredPosition;
			anchoredPos.y = -36.0f;
			m_ScoreEnemyRoot.anchoredPosition = anchoredPos;
		}

		m_TimeObj.SetActive(false);
	}

}
