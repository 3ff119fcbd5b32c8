/*
 * Shows a fixed multiplayer page in the lobby tutorial. Each enable rewrites the page title and
 * the five mode title/description pairs from Localization, and the one button calls StepEnd on the
 * shared LobbyTutorialMain. The click listener is added in Awake and removed in OnDestroy, so it
 * is registered once for the component's life.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tutorials.Lobby
{
	public class MultiPlay : MonoBehaviour
	{
		[SerializeField]
		private LobbyTutorialMain m_Main;
		[SerializeField]
		private Button m_Button;
		[SerializeField]
		private Text m_PageTitle;

		[SerializeField]
		private Text m_TeamMatchTitle;
		[SerializeField]
		private Text m_TeamMatchDescription;

		[SerializeField]
		private Text m_ChallengeTitle;
		[SerializeField]
		private Text m_ChallengeDescription;

		[SerializeField]
		private Text m_RiotTitle;
		[SerializeField]
		private Text m_RiotDescription;

		[SerializeField]
		private Text m_OneOnOneTitle;
		[SerializeField]
		private Text m_OneOnOneDescription;

		[SerializeField]
		private Text m_LadderTitle;
		[SerializeField]
		private Text m_LadderDescription;


		private void Awake()
		{
			m_Button.onClick.AddListener(OnButton_Click);
		}

		private void OnDestroy()
		{
			m_Button.onClick.RemoveListener(OnButton_Click);
		}

		/// <summary>
		/// SetData runs from OnEnable rather than Start, so the labels are rewritten on every
		/// reactivation, not just the first.
		/// </summary>
		private void OnEnable()
		{
			SetData();
		}

		private void SetData()
		{
			m_PageTitle.text = Localization.Get("標題/多人連線");

			m_TeamMatchTitle.text = Localization.Get("開始遊戲/殲滅");
			m_TeamMatchDescription.text = Localization.Get("開始遊戲/殲滅說明");

			m_ChallengeTitle.text = Localization.Get("開始遊戲/刺客");
			m_ChallengeDescription.text = Localization.Get("開始遊戲/刺客說明");

			m_RiotTitle.text = Localization.Get("開始遊戲/亂鬥");
			m_RiotDescription.text = Localization.Get("開始遊戲/亂鬥說明");

			m_OneOnOneTitle.text = Localization.Get("開始遊戲/對決");
			m_OneOnOneDescription.text = Localization.Get("開始遊戲/對決說明");

			m_LadderTitle.text = Localization.Get("開始遊戲/聯盟");
			m_LadderDescription.text = Localization.Get("開始遊戲/聯盟說明");
		}

		/// <summary>
		/// This button is the only path in this class that reports progress to LobbyTutorialMain.
		/// </summary>
		private void OnButton_Click()
		{
			m_Main.StepEnd();
		}
	}
}
