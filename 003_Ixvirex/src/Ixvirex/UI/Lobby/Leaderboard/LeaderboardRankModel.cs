/*
 * Holds a lazily created, shared view of the leaderboard data in ClientData, showing one rank
 * group page at a time. The constructor subscribes to socket results, friend-list updates and the
 * previous and next page events from LeaderboardEventDispatcher, and Destroy removes those
 * handlers and clears the stored leaderboard. A full ranking result moves the page to the player's
 * own group. Paging steps the group by one and either requests that group from the server when the
 * data is older than REFRESH_TIME, or reloads it from the cache. UI code learns of changes through
 * Event_GetRankingList and Event_RefreshList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace Ixvirex.UI.Lobby.Leaderboard
{
	public class LeaderboardRankModel
	{
		public event Action<bool> Event_GetRankingList;
		public event Action Event_RefreshList;

		private static LeaderboardRankModel mInstance;
		public static LeaderboardRankModel Instance
		{
			get
			{
				// The instance is created on first access, so after DestroyInstance the next
				// access builds a new model and subscribes again.
				mInstance = mInstance ?? new LeaderboardRankModel();
				return mInstance;
			}
		}
		public static void DestroyInstance()
		{
			// Destroy must run before the reference is dropped, or the event handlers stay
			// attached to ClientData and the dispatcher.
			if (mInstance != null)
				mInstance.Destroy();
			mInstance = null;
		}

		/// <summary>
		/// Age limit in seconds for the cached leaderboard, checked by NeedRequireNewData.
		/// </summary>
		private static int REFRESH_TIME = 60;

		private LeaderboardData mLeaderBoardData;
		private List<LeaderboardRankData> mCurrentGroupData = new List<LeaderboardRankData>();

		public long LastUpdateTime
		{
			get { return mLeaderBoardData.GetLastUpdateTime(CurrentGroupPage); }
		}

		public long StartTime
		{
			get
			{
				return mLeaderBoardData.GetStartTime(CurrentGroupPage);
			}
		}
		public long EndTime
		{
			get
			{
				return mLeaderBoardData.GetEndTime(CurrentGroupPage);
			}
		}

		public DateTime LocalRequiredTime { get; private set; }
		public int PromoteScore
		{
			get { return mLeaderBoardData.PromoteScore; }
		}
		public LeaderboardRankData MyRankData
		{
			get { return mLeaderBoardData.MyRankData; }
		}

		public List<LeaderboardRankData> CurrentGroupData
		{
			get { return mCurrentGroupData; }
		}

		public RankGroupType CurrentGroupPage { get; private set; }

		public LeaderboardRankModel()
		{
			var clientData = ClientData.Instance;
			mLeaderBoardData = clientData.Leaderboard;
			CurrentGroupPage = RankGroupType.None;

			clientData.Socket_RankingList += Socket_GetRankingList;
			clientData.Socket_RankingListByGroup += Socket_GetRankingListByGroup;
			clientData.OnFriendListUpdated += Event_FriendListUpdated;
			LeaderboardEventDispatcher.Event_OnPreviousRankGroupPage += Event_OnPreviousRankGroupPage;
			LeaderboardEventDispatcher.Event_OnNextRankGroupPage += Event_OnNextRankGroupPage;

			// Records when this model last took in a full ranking list; the same value is
			// refreshed by each successful Socket_GetRankingList.
			LocalRequiredTime = DateTime.Now.ToLocalTime();
		}

		public void Destroy()
		{
			var clientData = ClientData.Instance;
			clientData.Leaderboard.Clear();
			clientData.Socket_RankingList -= Socket_GetRankingList;
			clientData.Socket_RankingListByGroup -= Socket_GetRankingListByGroup;
			clientData.OnFriendListUpdated -= Event_FriendListUpdated;
			LeaderboardEventDispatcher.Event_OnPreviousRankGroupPage -= Event_OnPreviousRankGroupPage;
			LeaderboardEventDispatcher.Event_OnNextRankGroupPage -= Event_OnNextRankGroupPage;
		}

		//若現在已過更新時間1分鐘
		public bool NeedRequireNewData()
		{
			var nowTime = DateTime.Now.ToLocalTime();
			var lastTime = TimeTool.ConvertToDateTime(LastUpdateTime, false);
			var span = nowTime - lastTime;
			// The comparison is strict. For example, data last updated 70 s ago gives 70 > 60,
			// which is true and leads to a new request, while exactly 60 s gives false.
			return span.TotalSeconds > REFRESH_TIME;
		}

		public void SetDefaultPage()
		{
			CurrentGroupPage = RankGroupType.None;
		}

		public bool IsOpening()
		{
			var groupPage = CurrentGroupPage;
			// Both the start time and the end time of the current page must be positive. A zero in
			// either one counts as not opening.
			return mLeaderBoardData.GetStartTime(groupPage) > 0 && mLeaderBoardData.GetEndTime(groupPage) > 0;
		}

		private void Socket_GetRankingList(bool _result)
		{
			if (_result)
			{
				// On a failed result, the page and cached list are kept and only the event reports
				// false.
				mCurrentGroupData = mLeaderBoardData.GetRankGroupData();
				CurrentGroupPage = mLeaderBoardData.MyRankData.RankGroup;
				LocalRequiredTime = DateTime.Now.ToLocalTime();
			}

			if (Event_GetRankingList != null)
				Event_GetRankingList(_result);
		}

		private void Event_FriendListUpdated()
		{
			if (Event_RefreshList != null)
				Event_RefreshList();
		}

		//獲得其他組的資料
		private void Socket_GetRankingListByGroup(bool _result)
		{
			// The loading modal is hidden and the list is rebuilt from the cache whatever _result
			// is. CurrentGroupPage was already moved by the page handler before it sent the
			// request.
			LobbyModal.Instance.LoadingModal.Hide();

			mCurrentGroupData = mLeaderBoardData.GetRankGroupData(CurrentGroupPage);
			if (Event_RefreshList != null)
				Event_RefreshList();
		}

		private void Event_OnPreviousRankGroupPage()
		{
			var currentGroup = (int)CurrentGroupPage;
			// Lower bound. A page at integer value 1 or below does not move, so for example value
			// 3 steps to 2 and value 1 stays.
			if (currentGroup <= 1)
				return;

			var beforeGroup = currentGroup - 1;
			// The page changes before the request is sent, so Socket_GetRankingListByGroup reads
			// the group the user moved to.
			CurrentGroupPage = (RankGroupType)beforeGroup;
			if (NeedRequireNewData())
			{
				LeaderboardSocketRequest.GetRankingListByGroup(beforeGroup);
			}
			else
			{
				mCurrentGroupData = mLeaderBoardData.GetRankGroupData(CurrentGroupPage);
				if (Event_RefreshList != null)
					Event_RefreshList();
			}
		}

		private void Event_OnNextRankGroupPage()
		{
			var currentGroup = (int)CurrentGroupPage;
			// Upper bound. Paging stops at Diamond, and any lower group steps up by one.
			if (currentGroup >= (int)RankGroupType.Diamond)
				return;

			var afterGroup = currentGroup + 1;
			CurrentGroupPage = (RankGroupType)afterGroup;
			if (NeedRequireNewData())
			{
				LeaderboardSocketRequest.GetRankingListByGroup(afterGroup);
			}
			else
			{
				mCurrentGroupData = mLeaderBoardData.GetRankGroupData(CurrentGroupPage);
				if (Event_RefreshList != null)
					Event_RefreshList();
			}
		}
	}
}
