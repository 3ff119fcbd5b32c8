/*
 * Lazily created shared model that listens for invite-download socket replies on ClientData. It
 * copies a successful reply into its properties and raises Event_GetInviteCodeInfo with the
 * success flag after every reply. DestroyInstance unsubscribes it and clears the instance, so the
 * next Instance call creates and subscribes a new one.
 */
using System.Collections.Generic;
using System;

namespace Ixvirex.UI.Lobby.PreferenceMenu.InviteCode
{
	public class InviteCodeModel
	{
		private static InviteCodeModel mInstance;

		public InviteCodeModel()
		{
			ClientData.Instance.Socket_InviteDownload += Socket_InviteDownload;
			Rewards = new List<InviteCodeRewardData>();
		}

		public event Action<bool> Event_GetInviteCodeInfo;

		public static InviteCodeModel Instance
		{
			get
			{
				mInstance = mInstance ?? new InviteCodeModel();
				return mInstance;
			}
		}

		public static void DestroyInstance()
		{
			if (mInstance != null)
			{
				mInstance.Destroy();
			}
			mInstance = null;
		}

		public string InviteCode { get; private set; }
		public string HelpPageURL { get; private set; }
		public string LineInviteMessage { get; private set; }
		public int CurrentProgress { get; private set; }
		public int TotalProgress { get; private set; }
		public List<InviteCodeRewardData> Rewards { get; private set; }

		private void Destroy()
		{
			ClientData.Instance.Socket_InviteDownload -= Socket_InviteDownload;
		}

		private void Socket_InviteDownload(ClientData.SInviteDownload _data)
		{
			// A failed reply leaves every property as it was.
			if (_data.IsSucceed)
			{
				InviteCode = _data.invite_code;
				HelpPageURL = _data.html;
				CurrentProgress = _data.used_times;
				TotalProgress = _data.max_times;
				LineInviteMessage = _data.str;

				if (_data.reward != null)
				{
					var list = new List<InviteCodeRewardData>();
					for (int i = 0; i < _data.reward.Length; i++)
					{
						var element = _data.reward[i];
						// Example: with 3 uses, a reward needing 3 is completed and one needing 5
						// is not.
						bool isCompleted = _data.used_times >= element.times;
						InviteCodeRewardData reward = new InviteCodeRewardData(element.item_id, element.num, element.times, isCompleted);
						list.Add(reward);
					}
					// A new list replaces the old one, so any reference to the previous list keeps
					// the earlier rewards.
					Rewards = list;
				}
				else
				{
					Rewards.Clear();
				}
			}

			if (Event_GetInviteCodeInfo != null) Event_GetInviteCodeInfo(_data.IsSucceed);
		}
	}

	/// <summary>
	/// Immutable description of one reward tier: the item, its quantity, the invites required and
	/// whether that count has been reached.
	/// </summary>
	public class InviteCodeRewardData
	{
		public InviteCodeRewardData(string _itemID, int _count, int _requireTimes, bool _isCompleted)
		{
			ItemID = _itemID;
			Count = _count;
			RequireTimes = _requireTimes;
			IsCompleted = _isCompleted;
		}

		public string ItemID { get; private set; }
		public int Count { get; private set; }
		public int RequireTimes { get; private set; }
		public bool IsCompleted { get; private set; }
	}
}
