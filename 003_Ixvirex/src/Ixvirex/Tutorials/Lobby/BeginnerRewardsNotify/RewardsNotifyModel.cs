/*
 * Builds a static queue of reward notifications from backpack contents and hands them out in
 * order. HasReward replaces the queue with a callback-user entry followed by level-up and
 * losing-streak entries, each present only when the backpack holds its item ID. GetNextReward pops
 * from the front and returns null when the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify
{
	public class RewardsNotifyModel
	{
		static List<RewardsNotifyData> mQueue = new List<RewardsNotifyData>();

		public static bool HasReward()
		{
			List<RewardsNotifyData> result = new List<RewardsNotifyData>();

			// 回歸玩家
			RewardsNotifyData callBackUser = GetRewardsFromBackpack(RewardsNotifyType.CallbackUser, "85028");
			if (callBackUser != null)
			{
				result.Add(callBackUser);
			}

			// 檢查遊戲行為有道具
			List<RewardsNotifyData> gameRewards = GetGameRewards();
			if (gameRewards.Count > 0)
			{
				result.AddRange(gameRewards);
			}

			// Any entries still queued are discarded and rebuilt from the current backpack.
			mQueue = result;
			return mQueue.Count > 0;
		}

		public static RewardsNotifyData GetNextReward()
		{
			if (mQueue.Count > 0)
			{
				RewardsNotifyData data = mQueue[0];
				mQueue.RemoveAt(0);
				return data;
			}
			return null;
		}

		/// <summary>
		/// 嘗試檢查背包內是否有指定的物品，如果有則返回Data物件
		/// </summary>
		static RewardsNotifyData GetRewardsFromBackpack(RewardsNotifyType _type, string _itemID)
		{
			// Matches on the item's Id and keys the result by backpack key, so several stacks of
			// one item give several entries.
			var items = ClientData.Instance.Backpack
				.Where(c => c.Value.Id == _itemID)
				.ToDictionary(c => c.Key, c => c.Value);

			if (items.Count > 0)
			{
				RewardsNotifyData result = new RewardsNotifyData()
				{
					Type = _type,
					Items = ConvertFromBackpackItems(items),
				};
				return result;
			}

			return null;
		}

		static List<RewardsNotifyData> GetGameRewards()
		{
			List<RewardsNotifyData> result = new List<RewardsNotifyData>();
			RewardsNotifyData levelUp = GetRewardsFromBackpack(RewardsNotifyType.LevelUp, "85026");
			if (levelUp != null)
			{
				result.Add(levelUp);
			}
			RewardsNotifyData losingStreak = GetRewardsFromBackpack(RewardsNotifyType.LosingStreak, "85027");
			if (losingStreak != null)
			{
				result.Add(losingStreak);
			}
			return result;
		}

		/// <summary>
		/// Each backpack stack expands into one entry per unit: a stack with Count 3 yields three
		/// entries of Count 1 sharing its BackPackID, and a stack with Count 0 yields none.
		/// </summary>
		static List<RewardsNotifyData.Item> ConvertFromBackpackItems(Dictionary<string, ItemData> _backpack)
		{
			List<RewardsNotifyData.Item> items = new List<RewardsNotifyData.Item>();
			foreach (var item in _backpack)
			{
				for (int i = 0; i < item.Value.Count; i++)
				{
					RewardsNotifyData.Item newItem = new RewardsNotifyData.Item()
					{
						BackpackID = item.Value.BackPackID,
						ItemID = item.Value.Id,
						Count = 1,
					};
					items.Add(newItem);
				}
			}
			return items;
		}
	}
}
