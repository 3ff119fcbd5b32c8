using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Mission
{
	public class FrontMissionCell : EnhancedScrollerCellView
	{
		[SerializeField] Text m_MissionName;
		[SerializeField] Text m_MissionDescription; 

		public void UpdateData(FrontCellData _data)
		{
			m_MissionName.text = _data.Name;
			m_MissionDescription.text = _data.Tip;
			SetColor(_data.State);
		}

		/// <summary>
		/// Complete and GotReward are gray, Progressing is green, NotComplete and any other state are
		/// white, so a reused cell does not keep its previous colors.
		/// </summary>
		void SetColor(MissionState _state)
		{
			switch(_state)
			{
				case MissionState.Complete:
				case MissionState.GotReward:
				{
					m_MissionDescription.color = m_MissionName.color = new Color(120f/255, 120f/255, 120f/255, 1);
				}
				break;
	            case MissionState.Progressing:
	            {
	                m_MissionDescription.color = m_MissionName.color = new Color(100f / 255, 1f, 0, 1);
	            }
	            break;
	            case MissionState.NotComplete:
	            default:
				{

					m_MissionDescription.color = m_MissionName.color = Color.white;
				}
				break;
			}
		}

	}
}
