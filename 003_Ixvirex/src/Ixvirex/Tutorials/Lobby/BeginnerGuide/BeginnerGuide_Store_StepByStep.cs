/*
 * Runs the store guide over three steps: store main, lucky bag, and back. Each step raises
 * StepCompleted into this class, which loads an arrow tip for the next step. Show starts at the
 * main step on the store page or at the back step on the mall item page; on any other page it
 * hides again. GlobalBack listeners are saved when the overlay opens and restored in Hide.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerGuide
{
	public class BeginnerGuide_Store_StepByStep : MonoBehaviour
	{
		[SerializeField] Canvas m_Canvas;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] GameObject m_Background;
		[SerializeField] ArrowTip m_StepTip;

		[SerializeField] BeginnerGuide_StoreMain m_StoreMain;
		[SerializeField] BeginnerGuide_LuckyBag m_LuckyBag;
		[SerializeField] BeginnerGuide_Back m_Back;

		UI.Lobby.Store.StoreItemListPanel m_StoreItemListPanel;

		void Awake()
		{
			m_StoreMain.StepCompleted = StepCompleted_StoreMain;
			m_LuckyBag.StepCompleted = StepCompleted_LuckyBag;
		}

		public void Show()
		{
			if (m_StoreItemListPanel == null)
			{
				m_StoreItemListPanel = FindObjectOfType<UI.Lobby.Store.StoreItemListPanel>();
			}

			// Without the list panel the guide returns before saving GlobalBack listeners or
			// enabling the canvas, so there is nothing to restore.
			if (m_StoreItemListPanel == null)
			{
				DebugHelper.LogWarning("找不到StoreItemListPanel, 無法進行引導");
				return;
			}

			GlobalBack.SaveAllListeners();

			m_Canvas.enabled = true;
			m_CanvasGroup.SetActiveWithAlpha(true);
			m_Background.SetActive(true);

			switch (Ixvirex.Lobby.Instance.currentPage)
			{
				case LobbyPage.Store:
					m_StoreMain.Show();
					m_StepTip.Load(TutorialStep.BeginnerGuide_Store_GoTo_LuckyBag);
					break;
				// On the mall item page the overlay opens on the back step.
				case LobbyPage.StoreMallItem:
					m_Back.StepCompleted = StepCompleted_Back;
					m_Back.Show();
					m_StepTip.Load(TutorialStep.BeginnerGuide_Back);
					break;
				// Hide here restores the listeners saved just above.
				default:
					Hide();
					break;
			}
		}

		void Hide()
		{
			GlobalBack.RestoreAllListeners();

			m_Canvas.enabled = false;
			m_CanvasGroup.SetActiveWithAlpha(false);
			m_StoreMain.Hide();
			m_LuckyBag.Hide();
			m_Back.Hide();
			m_Background.SetActive(false);
		}

		void StepCompleted_StoreMain()
		{
			m_LuckyBag.Show();
			m_StepTip.Load(TutorialStep.BeginnerGuide_Store_Get_FreeChest);
		}

		void StepCompleted_LuckyBag()
		{
			BeginnerGuideModel.BeginnerGuideCompleted(LobbyPage.Store);
			m_Back.StepCompleted = StepCompleted_Back;
			m_Back.Show();
			m_StepTip.Load(TutorialStep.BeginnerGuide_Back);

			// 移除領取寶箱時跳出的提示
			LobbyEventDispatcher.ConsumeFreeChest();
		}

		/// <summary>
		/// The callback is cleared and Hide runs first, so RestoreAllListeners has been called
		/// before GlobalBack.OnBack.
		/// </summary>
		void StepCompleted_Back()
		{
			m_Back.StepCompleted = null;
			Hide();

			if (Ixvirex.Lobby.Instance.currentPage == LobbyPage.StoreMallItem)
			{
				GlobalBack.OnBack();
			}
		}
	}
}
