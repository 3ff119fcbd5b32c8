/*
 * Keeps a client-side leaderboard split into five rank groups, Bronze through Diamond, each with
 * its own entry list and its own start, end and last-update times. The full UpdateData loads a
 * snapshot with the player's own entry and records that entry's group. The partial UpdateData
 * replaces group lists and stamps times on the first non-empty group, falling back to that
 * recorded group. Readers fetch lists with GetRankGroupData and times with the three time getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex
{
	public sealed class LeaderboardData
	{
		public LeaderboardData()
		{
			// All three time tables start with the five groups at 0, so a group that has never
			// been updated reports 0.
			mLastUpdateTimeDict = new Dictionary<RankGroupType, long>()
			{
				{ RankGroupType.Bronze, 0 },
				{ RankGroupType.Silver, 0 },
				{ RankGroupType.Gold, 0 },
				{ RankGroupType.Platinum, 0 },
				{ RankGroupType.Diamond, 0 }
			};

			mStartTimeDict = new Dictionary<RankGroupType, long>()
			{
				{ RankGroupType.Bronze, 0 },
				{ RankGroupType.Silver, 0 },
				{ RankGroupType.Gold, 0 },
				{ RankGroupType.Platinum, 0 },
				{ RankGroupType.Diamond, 0 }
			};

			mEndTimeDict = new Dictionary<RankGroupType, long>()
			{
				{ RankGroupType.Bronze, 0 },
				{ RankGroupType.Silver, 0 },
				{ RankGroupType.Gold, 0 },
				{ RankGroupType.Platinum, 0 },
				{ RankGroupType.Diamond, 0 }
			};

			// MyRankData starts as a placeholder whose RankGroup is None, so GetRankGroupData()
			// returns a fresh empty list until a snapshot arrives.
			MyRankData = new LeaderboardRankData();
			Bronze = new List<LeaderboardRankData>();
			Silver = new List<LeaderboardRankData>();
			Gold = new List<LeaderboardRankData>();
			Platinum = new List<LeaderboardRankData>();
			Diamond = new List<LeaderboardRankData>();
		}

		public int Season { get; private set; }
		public int PromoteScore { get; private set; }
		public LeaderboardRankData MyRankData { get; private set; }
		public List<LeaderboardRankData> Bronze { get; private set; }
		public List<LeaderboardRankData> Silver { get; private set; }
		public List<LeaderboardRankData> Gold { get; private set; }
		public List<LeaderboardRankData> Platinum { get; private set; }
		public List<LeaderboardRankData> Diamond { get; private set; }

		/// <summary>
		/// _myRankData must be non-null because its RankGroup picks which group's times are written
		/// and becomes the fallback for the other overload; a RankGroup of None adds a None key to
		/// the time tables.
		/// </summary>
		public void UpdateData(int _season, long _startTime, long _endTime, long _lastUpdateTime, int _promoteScore, LeaderboardRankData _myRankData, List<LeaderboardRankData> _bronze, List<LeaderboardRankData> _silver, List<LeaderboardRankData> _gold, List<LeaderboardRankData> _platinum, List<LeaderboardRankData> _diamond)
		{
			Season = _season;
			PromoteScore = _promoteScore;
			MyRankData = _myRankData;

			// An empty incoming list keeps the current one, so these methods never clear a group;
			// a non-empty list is stored by reference, so later changes the caller makes to it
			// show here.
			Bronze = _bronze.Count > 0 ? _bronze : Bronze;
			Silver = _silver.Count > 0 ? _silver : Silver;
			Gold = _gold.Count > 0 ? _gold : Gold;
			Platinum = _platinum.Count > 0 ? _platinum : Platinum;
			Diamond = _diamond.Count > 0 ? _diamond : Diamond;

			mStartTimeDict[_myRankData.RankGroup] = _startTime;
			mEndTimeDict[_myRankData.RankGroup] = _endTime;
			mLastUpdateTimeDict[_myRankData.RankGroup] = _lastUpdateTime;

			SetRequiredRankGroup(_myRankData.RankGroup);
		}

		/// <summary>
		/// Example: an empty Bronze and a three-entry Silver replace only Silver and stamp the
		/// times on Silver; with every list empty the times go to the last required group, or are
		/// skipped when that is None.
		/// </summary>
		public void UpdateData(long _startTime, long _endTime, long _lastUpdateTime, List<LeaderboardRankData> _bronze, List<LeaderboardRankData> _silver, List<LeaderboardRankData> _gold, List<LeaderboardRankData> _platinum, List<LeaderboardRankData> _diamond)
		{
			Bronze = _bronze.Count > 0 ? _bronze : Bronze;
			Silver = _silver.Count > 0 ? _silver : Silver;
			Gold = _gold.Count > 0 ? _gold : Gold;
			Platinum = _platinum.Count > 0 ? _platinum : Platinum;
			Diamond = _diamond.Count > 0 ? _diamond : Diamond;

			RankGroupType group = GetUpdatedGroup(_bronze, _silver, _gold, _platinum, _diamond);
			if (group != RankGroupType.None)
			{
				mStartTimeDict[group] = _startTime;
				mEndTimeDict[group] = _endTime;
				mLastUpdateTimeDict[group] = _lastUpdateTime;
			}
		}

		public void SetRequiredRankGroup(RankGroupType _group)
		{
			mLatestRequiredRankGroup = _group;
		}

		public void Clear()
		{
			// Each table is rebuilt with every existing key mapped to 0, including a None key
			// added by UpdateData; entry lists and MyRankData are left unchanged.
			mStartTimeDict = mStartTimeDict.ToDictionary(c => c.Key, c => 0L);
			mEndTimeDict = mEndTimeDict.ToDictionary(c => c.Key, c => 0L);
			mLastUpdateTimeDict = mLastUpdateTimeDict.ToDictionary(c => c.Key, c => 0L);
		}

		public long GetStartTime(RankGroupType _group)
		{
			// TryGetValue leaves 0 in result when the group has no entry.
			long result = 0;
			mStartTimeDict.TryGetValue(_group, out result);
			return result;
		}

		public long GetEndTime(RankGroupType _group)
		{
			long result = 0;
			mEndTimeDict.TryGetValue(_group, out result);
			return result;
		}

		public long GetLastUpdateTime(RankGroupType _group)
		{
			long result = 0;
			mLastUpdateTimeDict.TryGetValue(_group, out result);
			return result;
		}

		public List<LeaderboardRankData> GetRankGroupData()
		{
			return GetRankGroupData(MyRankData.RankGroup);
		}

		public List<LeaderboardRankData> GetRankGroupData(RankGroupType _group)
		{
			switch (_group)
			{
				case RankGroupType.Bronze:
					return Bronze;
				case RankGroupType.Silver:
					return Silver;
				case RankGroupType.Gold:
					return Gold;
				case RankGroupType.Platinum:
					return Platinum;
				case RankGroupType.Diamond:
					return Diamond;
				default:
					// None or any unlisted value gets a new empty list that is not stored, so
					// changes made to it are lost.
					return new List<LeaderboardRankData>();
			}
		}

		public void OnRelationshipUpdate(List<string> _friendList)
		{ 
			// Bronze
			UpdateRelationship(Bronze, _friendList);

			// Silver
			UpdateRelationship(Silver, _friendList);

			// Gold
			UpdateRelationship(Gold, _friendList);

			// Platinum
			UpdateRelationship(Platinum, _friendList);

			// Diamond
			UpdateRelationship(Diamond, _friendList);
		}

		/// <summary>
		/// Sets each entry's InFriendList to whether its UID appears in _friendList; Contains scans
		/// the list, so the cost is entries times friends.
		/// </summary>
		private void UpdateRelationship(List<LeaderboardRankData> _list, List<string> _friendList)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				LeaderboardRankData rankData = _list[i];
				bool inFriendList = _friendList.Contains(rankData.UID);
				rankData.SetRelationship(inFriendList);
			}
		}

		private RankGroupType GetUpdatedGroup(List<LeaderboardRankData> _bronze, List<LeaderboardRankData> _silver, List<LeaderboardRankData> _gold, List<LeaderboardRankData> _platinum, List<LeaderboardRankData> _diamond)
		{
			// Checks in the fixed order Bronze to Diamond, so when several lists arrive only the
			// first non-empty one in that order gets the timestamps.
			if (_bronze.Count > 0)
				return RankGroupType.Bronze;

			else if (_silver.Count > 0)
				return RankGroupType.Silver;

			else if (_gold.Count > 0)
				return RankGroupType.Gold;

			else if (_platinum.Count > 0)
				return RankGroupType.Platinum;

			else if (_diamond.Count > 0)
				return RankGroupType.Diamond;
				
			else
				return mLatestRequiredRankGroup;
		}

		private Dictionary<RankGroupType, long> mLastUpdateTimeDict;
		private Dictionary<RankGroupType, long> mStartTimeDict;
		private Dictionary<RankGroupType, long> mEndTimeDict;

		/// <summary>
		/// Set by SetRequiredRankGroup, which the full UpdateData calls; until then it holds the
		/// enum's default value.
		/// </summary>
		private RankGroupType mLatestRequiredRankGroup;
	}
}
