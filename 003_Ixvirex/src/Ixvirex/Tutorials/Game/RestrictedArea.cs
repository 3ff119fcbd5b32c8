/*
 * On each enable opens every area in m_ActiveList, then closes every area in m_DeactiveList, so an
 * index in both lists ends closed.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class RestrictedArea : MonoBehaviour
	{
		[SerializeField]
		int[] m_ActiveList = new int[0];
		[SerializeField]
		int[] m_DeactiveList = new int[0];

		void OnEnable()
		{
			TutorialStageManager manager = TutorialStageManager.Instance;
			for (int i = 0; i < m_ActiveList.Length; i++)
				manager.OpenRestrictedArea(m_ActiveList[i]);

			for (int i = 0; i < m_DeactiveList.Length; i++)
				manager.CloseRestrictedArea(m_DeactiveList[i]);
		}
	}
}
