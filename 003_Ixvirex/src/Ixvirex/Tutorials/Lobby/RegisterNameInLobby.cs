/*
 * Hosts the naming panel inside the lobby tutorial. Start logs a screen view, instantiates the
 * NamedPanel prefab under m_Root, sizes it to the parent, wires its completion callback and puts
 * every UI element in it on the teaching input module's allow list. When naming completes,
 * Callback logs a second screen and calls StepEnd on LobbyTutorialMain.
 */
using Ixvirex.UI.Lobby.Rename;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.Tutorials.Lobby
{
	public class RegisterNameInLobby : MonoBehaviour
	{
		[SerializeField]
		private LobbyTutorialMain m_Main;
		[SerializeField]
		private Transform m_Root;

		private NamedPanel mTarget;

		private void Start()
		{
			GoogleAnalyticsHelper.LogScreen("大廳取名畫面", string.Empty);

			GameObject namedPanel = Res.InstantiatePrefab("Prefabs/NamedPanel", m_Root);
			RectTransform rect = namedPanel.GetComponent<RectTransform>();
			// Zero offsets pin the panel's edges exactly to its anchors.
			rect.offsetMax = Vector2.zero;
			rect.offsetMin = Vector3.zero;

			mTarget = namedPanel.GetComponent<NamedPanel>();
			mTarget.OnCompletedCallback = Callback;
			mTarget.Init(true);

			ITeachInputModule input = EventSystem.current.currentInputModule as ITeachInputModule;

			List<UIBehaviour> availableBehaviour = new List<UIBehaviour>();
			// Passing true includes inactive children, so elements the panel reveals later are
			// already allowed.
			availableBehaviour.AddRange(namedPanel.GetComponentsInChildren<UIBehaviour>(true));
			for (int i = 0; i < availableBehaviour.Count; i++)
			{
				input.AddAllowList(availableBehaviour[i].gameObject);
			}
		}

		private void Callback()
		{
			GoogleAnalyticsHelper.LogScreen("大廳取名完成", string.Empty);

			m_Main.StepEnd();
		}
	}
}
