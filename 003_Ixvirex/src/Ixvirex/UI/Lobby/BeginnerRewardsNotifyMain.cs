/*
 * Drives the lobby's reward notifications. It fills RewardsNotifyModel's queue, then for each
 * entry plays a scenario for its type and passes its items to a RewardHandler, whose completion
 * pulls the next entry until the queue is empty. Checks start one second after reaching the main
 * page, or at once on the single-play role or chapter pages, and after a level sweep closes on the
 * chapter page. mIsShow marks a sequence in progress: it blocks immediate checks and queue
 * refreshes until HideAll clears it.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify;
using UnityEngine;

namespace Ixvirex.UI.Lobby
{
	public class BeginnerRewardsNotifyMain : MonoBehaviour
	{
		static BeginnerRewardsNotifyMain mInstance;

		[SerializeField] Canvas m_Canvas;
		[SerializeField] CanvasGroup m_CanvasGroup;
		[SerializeField] ScenarioHandler m_Scenario;

		RewardHandler mReward;
		RewardsNotifyData mCurrentData;

		bool mIsShow;
		Coroutine mCoroutine;

		void Awake()
		{
			mInstance = this;

			// 準備實例
			mReward = new RewardHandler();
			mReward.Event_Completed = OnRewardCompleted;
			m_Scenario.Event_Completed = OnScenarioCompleted;

			// 事件
			LobbyEventDispatcher.Event_OnSwitchPage += Event_OnSwitchPage;
			LobbyEventDispatcher.Event_CloseLevelSweep += Event_CloseLevelSweep;
			ClientData.Instance.Socket_RookieReward += Socket_RookieReward;
		}

		void Start()
		{
			RewardsNotifyModel.HasReward();
			if (mCoroutine != null)
			{
				StopCoroutine(mCoroutine);
			}
			mCoroutine = StartCoroutine(DelayToCheck());
		}

		void OnDestroy()
		{
			LobbyEventDispatcher.Event_OnSwitchPage -= Event_OnSwitchPage;
			LobbyEventDispatcher.Event_CloseLevelSweep -= Event_CloseLevelSweep;
			ClientData.Instance.Socket_RookieReward -= Socket_RookieReward;
			mInstance = null;
		}

		IEnumerator DelayToCheck()
		{
			yield return new WaitForSeconds(1f);
			// If the page changed during the wait, no check runs.
			if (Ixvirex.Lobby.Instance.currentPage == LobbyPage.Main)
			{
				CheckNextReward();
			}
		}

		void CheckNextReward()
		{
			mCurrentData = RewardsNotifyModel.GetNextReward();
			if (mCurrentData == null)
			{
				HideAll();
				return;
			}

			mIsShow = true;
			m_Scenario.Show(mCurrentData.Type);
		}

		void HideAll()
		{
			if (mCoroutine != null)
			{
				StopCoroutine(mCoroutine);
			}
			mIsShow = false;
			m_Scenario.Hide();
		}

		void OnScenarioCompleted()
		{
			if (mCurrentData == null)
			{
				HideAll();
				return;
			}
			mReward.Require(mCurrentData.Items);
		}

		void OnRewardCompleted()
		{
			CheckNextReward();
		}

		void Socket_RookieReward()
		{
			// HasReward replaces the queue, so it is skipped while a sequence is still taking
			// entries from it.
			if (mIsShow)
			{
				return;
			}

			RewardsNotifyModel.HasReward();
		}

		/// <summary>
		/// Any page switch cancels the pending delayed check; pages other than the three listed
		/// only cancel it.
		/// </summary>
		void Event_OnSwitchPage(LobbyPage _page)
		{
			if (mCoroutine != null)
			{
				StopCoroutine(mCoroutine);
			}

			switch (_page)
			{
				case LobbyPage.Main:
					mCoroutine = StartCoroutine(DelayToCheck());
					break;
				case LobbyPage.SinglePlayRole:
				case LobbyPage.SinglePlayChapter:
				{
					// 過關時立即通知
					if (!mIsShow)
					{
						CheckNextReward();
					}
				}
					break;
			}
		}

		void Event_CloseLevelSweep()
		{
			if (!mIsShow && Ixvirex.Lobby.Instance.currentPage == LobbyPage.SinglePlayChapter)
			{
				CheckNextReward();
			}
		}
	}
}
