/*
 * Drives a mode-choice screen of the lobby tutorial. Three buttons get click handlers in Awake and
 * lose them in OnDestroy, and each time the object is enabled the six title and description labels
 * are refilled from Localization. The single-play button leaves through SceneSwitch.BackToLobby to
 * the single-play role page, while the custom-game button calls StepEnd on the shared
 * LobbyTutorialMain.
 */
using Ixvirex.UI.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class ModeSelect : MonoBehaviour
	{
		[SerializeField]
		private LobbyTutorialMain m_Main;
		[SerializeField]
		private Button m_MultiPlay;
		[SerializeField]
		private Button m_SinglePlay;
		[SerializeField]
		private Button m_CustomGame;

		[SerializeField]
		private Text m_CustomGameTitle;
		[SerializeField]
		private Text m_CustomGameDescription;
		[SerializeField]
		private Text m_MultiPlayTitle;
		[SerializeField]
		private Text m_MultiPlayDescription;
		[SerializeField]
		private Text m_SinglePlayTitle;
		[SerializeField]
		private Text m_SinglePlayDescription;

		/// <summary>
		/// Listeners are added once per component lifetime and paired with the removals in
		/// OnDestroy, so enabling and disabling the object repeatedly does not stack duplicate
		/// handlers.
		/// </summary>
		private void Awake()
		{
			m_MultiPlay.onClick.AddListener(OnMultiPlay_Click);
			m_SinglePlay.onClick.AddListener(OnSinglePlay_Click);
			m_CustomGame.onClick.AddListener(OnCustomGame_Click);
		}

		private void OnDestroy()
		{
			m_MultiPlay.onClick.RemoveListener(OnMultiPlay_Click);
			m_SinglePlay.onClick.RemoveListener(OnSinglePlay_Click);
			m_CustomGame.onClick.RemoveListener(OnCustomGame_Click);
		}

		private void OnEnable()
		{
			m_CustomGameTitle.text = Localization.Get("開始遊戲/練習模式");
			m_CustomGameDescription.text = Localization.Get("開始遊戲/練習模式說明");
			m_MultiPlayTitle.text = Localization.Get("開始遊戲/多人競技");
			m_MultiPlayDescription.text = Localization.Get("開始遊戲/多人競技說明");
			m_SinglePlayTitle.text = Localization.Get("開始遊戲/單人闖關");
			m_SinglePlayDescription.text = Localization.Get("開始遊戲/單人闖關說明");
		}

		private void OnMultiPlay_Click()
		{
		}

		private void OnSinglePlay_Click()
		{
			SceneSwitch.BackToLobby(LobbyPage.SinglePlayRole);
		}

		private void OnCustomGame_Click()
		{
			m_Main.StepEnd();
		}
	}
}
