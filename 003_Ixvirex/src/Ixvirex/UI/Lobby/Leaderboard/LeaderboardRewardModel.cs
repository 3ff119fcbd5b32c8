/*
 * Builds reward rows for each rank group from the Data.Rank_Reward table and caches them. The
 * first GetRankGroup call runs CollectData once. It fills placeholder rows, then filters the table
 * rows by 獎盃階層 for each of the five groups, sorts them by 排序 and converts them, while collecting
 * the distinct reward item IDs across all groups. A coroutine started through Undead.StartCo then
 * makes sure each item's icon is loaded and announces each one through
 * LeaderboardEventDispatcher.OnItemIconLoaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex.UI.Lobby.Leaderboard
{
	public class LeaderboardRewardData
	{
		/// <summary>
		/// The single-rank form sets StartRank and EndRank to the same value, and it leaves Table
		/// unset, as the rank-range form does.
		/// </summary>
		public LeaderboardRewardData(int _rank, int _diamonds, int _coins, int _items)
		{
			RankGroup = RankGroupType.None;
			FieldType = FieldType.Rank;
			StartRank = _rank;
			EndRank = _rank;
			Diamonds = _diamonds;
			Coins = _coins;
			Items = _items;
			ItemID = string.Empty;
			IconName = string.Empty;
		}
		public LeaderboardRewardData(int _startRank, int _endRank, int _diamonds, int _coins, int _items)
		{
			RankGroup = RankGroupType.None;
			FieldType = FieldType.Rank;
			StartRank = _startRank;
			EndRank = _endRank;
			Diamonds = _diamonds;
			Coins = _coins;
			Items = _items;
			ItemID = string.Empty;
			IconName = string.Empty;
		}

		/// <summary>
		/// Copies the rank range and the three amounts from the table row: 判斷1 and 判斷2 give the
		/// range, 數量1 to 數量3 give Diamonds, Coins and Items, and id3 gives ItemID.
		/// </summary>
		public LeaderboardRewardData(RankGroupType _rankGroup, FieldType _fieldType, Data_Rank_Reward _table, string _iconName)
		{
			RankGroup = _rankGroup;
			FieldType = _fieldType;
			Table = _table;
			StartRank = _table.判斷1;
			EndRank = _table.判斷2;
			Diamonds = _table.數量1;
			Coins = _table.數量2;
			Items = _table.數量3;
			ItemID = _table.id3;
			IconName = _iconName;
		}

		public RankGroupType RankGroup { get; private set; }
		public FieldType FieldType { get; private set; }
		public int StartRank { get; private set; }
		public int EndRank { get; private set; }
		public int Diamonds { get; private set; }
		public int Coins { get; private set; }
		public int Items { get; private set; }
		public string ItemID { get; private set; }
		public string IconName { get; private set; }
		public Data_Rank_Reward Table { get; private set; }
	}

	public class LeaderboardRewardModel
	{
		private bool mIsInitialed;
		private List<LeaderboardRewardData> mDefaultData = new List<LeaderboardRewardData>();
		private List<LeaderboardRewardData> mBronzeData = new List<LeaderboardRewardData>();
		private List<LeaderboardRewardData> mSilverData = new List<LeaderboardRewardData>();
		private List<LeaderboardRewardData> mGoldData = new List<LeaderboardRewardData>();
		private List<LeaderboardRewardData> mPlatinumData = new List<LeaderboardRewardData>();
		private List<LeaderboardRewardData> mDiamondData = new List<LeaderboardRewardData>();

		private List<string> mRewardItemIDs = new List<string>();

		public LeaderboardRewardModel()
		{
		}

		public List<LeaderboardRewardData> GetRankGroup(RankGroupType _type)
		{
			// The tables are read only on the first call, and the same list objects are returned
			// on every later call.
			if (!mIsInitialed)
			{
				CollectData();
				mIsInitialed = true;
			}

			switch (_type)
			{
				case RankGroupType.Bronze:
					return mBronzeData;
				case RankGroupType.Silver:
					return mSilverData;
				case RankGroupType.Gold:
					return mGoldData;
				case RankGroupType.Platinum:
					return mPlatinumData;
				case RankGroupType.Diamond:
					return mDiamondData;
			}

			// RankGroupType.None and any value not listed above get the placeholder rows.
			return mDefaultData;
		}

		private void CollectData()
		{
			//獲得預設的獎勵
			for (int i = 1; i <= 10; ++i)
			{
				// The placeholder rows carry -1 for every amount. Ranks 1 to 10 each get their own
				// row, followed by the ranges 11–20 and 21–100, which makes 12 rows.
				mDefaultData.Add(new LeaderboardRewardData(i, -1, -1, -1));
			}
			mDefaultData.Add(new LeaderboardRewardData(11, 20, -1, -1, -1));
			mDefaultData.Add(new LeaderboardRewardData(21, 100, -1, -1, -1));

			mRewardItemIDs.Clear();
			var rewardTables = Data.Rank_Reward;
			// The same ID list is shared by all five calls, so an item that appears in several
			// groups is loaded and announced only once.
			mBronzeData     = ConvertData(RankGroupType.Bronze, GetTables(rewardTables, "青銅"), ref mRewardItemIDs);
			mSilverData     = ConvertData(RankGroupType.Silver, GetTables(rewardTables, "白銀"), ref mRewardItemIDs);
			mGoldData       = ConvertData(RankGroupType.Gold, GetTables(rewardTables, "黃金"), ref mRewardItemIDs);
			mPlatinumData   = ConvertData(RankGroupType.Platinum, GetTables(rewardTables, "白金"), ref mRewardItemIDs);
			mDiamondData    = ConvertData(RankGroupType.Diamond, GetTables(rewardTables, "鑽石"), ref mRewardItemIDs);

			Undead.StartCo(LoadAllItemTextures());
		}

		private IEnumerator LoadAllItemTextures()
		{
			for (int i = 0; i < mRewardItemIDs.Count; ++i)
			{
				var itemID = mRewardItemIDs[i];
				var itemTable = Data.Item[itemID];

				var iconPath = string.Format("pic/item/{0}", itemTable.ICON圖號);
				Texture2D tex = null;
				// A texture already in BundleTextureDict skips the load, and OnItemIconLoaded is
				// still raised for that item.
				if (!AssetManUtility.BundleTextureDict.TryGetValue(iconPath, out tex))
				{
					var bundle = AssetManUtility.LoadIconFromBundle(iconPath);
					// Pauses the coroutine until the bundle load finishes, so the items are loaded
					// one at a time in the order they were collected.
					yield return bundle.Wait();
				}

				LeaderboardEventDispatcher.OnItemIconLoaded(itemID);
			}
		}

		private List<LeaderboardRewardData> ConvertData(RankGroupType _rankGroup, List<Data_Rank_Reward> _tables, ref List<string> _itemsPool)
		{
			var result = new List<LeaderboardRewardData>();
			for (int i = 0; i < _tables.Count; ++i)
			{
				var table = _tables[i];
				//是否有獎勵商品
				var icon = string.Empty;
				// An id3 that is empty or "0" means the row has no item, and the row then keeps an
				// empty icon name. A failed item lookup has the same result.
				if (!string.IsNullOrEmpty(table.id3) && table.id3 != "0")
				{
					var item = Data.Item[table.id3];
					if (item != null)
					{
						icon = item.ICON圖號;
						// The ID goes into the pool only when the item lookup succeeds, so every
						// ID in the pool can be looked up again in LoadAllItemTextures.
						if (!_itemsPool.Contains(table.id3))
							_itemsPool.Add(table.id3);
					}
				}

				var fieldType = GetFieldType(table.獎勵類別);
				result.Add(new LeaderboardRewardData(_rankGroup, fieldType, table, icon));
			}
			return result;
		}

		private FieldType GetFieldType(string _key)
		{
			// Any key that is not listed, including null, falls back to FieldType.Rank.
			switch (_key)
			{
				case "help":
					return FieldType.Help;
				case "help2":
					return FieldType.Help2;
				case "ex":
					return FieldType.Example;
				case "rank":
				default:
					return FieldType.Rank;
			}
		}

		private List<Data_Rank_Reward> GetTables(DataUnitMan<Data_Rank_Reward> _tables, string _filter)
		{
			// Rows whose 獎盃階層 does not equal the filter string exactly are left out. OrderBy is
			// stable, so rows with the same 排序 keep the order of the dictionary.
			var datas = _tables.rawData.Values
							   .Where(c=>c.獎盃階層 == _filter)
							   .OrderBy(c=>c.排序);
			return datas.ToList();
		}
	}
}
