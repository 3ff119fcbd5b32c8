/*
 * Hands out a list of backpack rewards one at a time and raises Event_Completed when the list is
 * empty. Each item is either used through a use_item socket request or shown in the reward dialog.
 * The next item starts only when that dialog reports no further chest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify
{
	public class RewardHandler
	{
		public Action Event_Completed;

		List<RewardsNotifyData.Item> mQueue = new List<RewardsNotifyData.Item>();

		public RewardHandler()
		{
		}

		public void Require(List<RewardsNotifyData.Item> _items)
		{
			// The list is kept by reference, so entries are removed from the caller's list as they
			// are handled.
			mQueue = _items;
			GetNextReward();
		}

		void GetNextReward()
		{
			if (mQueue.Count == 0)
			{
				if (Event_Completed != null)
				{
					Event_Completed();
				}
				return;
			}

			var data = mQueue[0];
			mQueue.RemoveAt(0);
			RequireItem(data);
		}

		void RequireItem(RewardsNotifyData.Item _item)
		{
			ItemData item = ClientData.Instance.GetItemInBackpack(_item.BackpackID);
			if (item == null)
			{
				GetNextReward();
				return;
			}

			Ixvirex.UI.Lobby.RewardItemsModal dlg = LobbyModal.Instance.RewardItemsDialog;
			dlg.Event_HasAnotherChest = OnCloseRewardDialog;
			if (item.Detail.IsConsumableInLobby)
			{
				SocketRequestFactory.Create(SocketReqMode.Default, $"use_item {{\"id\":\"{_item.BackpackID}\"}}")
				  .SetContent(Localization.Get("系統訊息/處理中"))
				  .Send();
			}
			else
			{
				IList<Ixvirex.UI.Lobby.IRewardItem> rewards = new List<Ixvirex.UI.Lobby.IRewardItem>() { item };
				dlg.Show(rewards);
			}
		}

		void OnCloseRewardDialog(bool _hasChest)
		{
			// 操作背包要下socket，等上一個關閉再做下一個
			if (!_hasChest)
			{
				GetNextReward();
			}
		}
	}
}
