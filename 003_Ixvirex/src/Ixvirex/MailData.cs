/*
 * Wraps one mail message read from a server dictionary. The summary constructor fills times,
 * subject, sender and rewards, and RefreshByDetailData later overwrites those and adds the
 * content. Read state comes from comparing read and creation times, and each attached item becomes
 * a RewardInfo that can look up its item table entry.
 */
using System;
using System.Collections.Generic;
using Ixvirex.UI.Lobby;
using UnityEngine;
using JsonFx.Json;

namespace Ixvirex
{
	public class MailData
	{
		private uint mId;
		private int mReadTime;
		private int mCreationTime;
		private string mSubject;
		private string mContent;
		private string mSender;
		private List<RewardInfo> mRewards;

		public MailData(uint id)
		{
			mId = id;
		}

		/// <summary>
		/// With a null dict nothing is set, so even mId stays 0.
		/// </summary>
		public MailData(uint id, Dictionary<string, object> dict)
		{
			if (dict != null)
			{
				mId = id;
				mReadTime = dict.GetIntValue("rtime", 0);
				mCreationTime = dict.GetIntValue("ctime", 0);
				mSubject = dict.GetStringValue("subject", string.Empty);
				mSender = dict.GetStringValue("sender", string.Empty);

				mRewards = CheckMailItems(dict.GetListValue<string, object>("item", null));
			}
		}

		public uint Id
		{
			get { return mId; }
		}

		public int ReadTime
		{
			get { return mReadTime; }
		}

		public int CreationTime
		{
			get { return mCreationTime; }
		}

		public string Subject
		{
			get { return mSubject; }
		}

		public string Sender
		{
			get { return mSender; }
		}

		public string Content
		{
			get { return mContent; }
		}

		public List<RewardInfo> Rewards
		{
			get { return mRewards; }
		}

		/// <summary>
		/// Equal read and creation times count as unread.
		/// </summary>
		public bool HasRead
		{
			get { return mReadTime > mCreationTime; }
		}

		public bool HasReawrd
		{
			get { return mRewards.Count > 0; }
		}

		/// <summary>
		/// mContent is only assigned in RefreshByDetailData, so this stays false until detail data
		/// has been applied.
		/// </summary>
		public bool HasDetail
		{
			get { return mSender != null && mContent != null; }
		}

		/// <summary>
		/// A null item list gives an empty list; otherwise each element is read as a list and
		/// becomes one RewardInfo.
		/// </summary>
		private List<RewardInfo> CheckMailItems(List<object> _items)
		{
			if (_items == null)
				return new List<RewardInfo>();

            List<RewardInfo> result = null;

			result = new List<RewardInfo>();
			for (int i = 0; i < _items.Count; ++i)
			{
				var item = _items.GetListValue<object>(i, null);
				var reward = new RewardInfo(item);
				result.Add(reward);
			}

			return result;
		}

		public void RefreshByDetailData(Dictionary<string, object> dict)
		{
			if (dict != null)
			{
				mRewards = CheckMailItems(dict.GetListValue<string, object>("item", null));
				mCreationTime = dict.GetIntValue("ctime", 0);
				// Needs mRewards and mCreationTime set first: with no rtime key, mail with rewards
				// defaults to 0, while mail without rewards defaults to ctime + 1, so ctime 1000
				// and no items gives rtime 1001 and HasRead true.
				mReadTime = dict.GetIntValue("rtime", mRewards.Count > 0 ? 0 : mCreationTime + 1);
				mSubject = dict.GetStringValue("subject", string.Empty);
				mSender = dict.GetStringValue("sender", string.Empty);
				mContent = dict.GetStringValue("content", string.Empty);
			}
		}

		[Serializable]
		public class RewardInfo : IRewardItem
		{
			[SerializeField] private string id;
			[SerializeField] private int num;
			[SerializeField] private int livetime;

			/// <summary>
			/// Expects positions 0, 1 and 2 to hold id, count and live time.
			/// </summary>
			public RewardInfo(List<object> list)
			{
				id = Tools.ToString(list[0]);
				num = Tools.ToInt32(list[1]);
				livetime = Tools.ToInt32(list[2]);
			}

			public RewardInfo(Dictionary<string, object> dic)
			{
				num = dic.GetIntValue("num", 0);
				id = dic.GetStringValue("id", string.Empty);
				livetime = dic.GetIntValue("livetime", 0);
			}

			public string Id { get { return id; } }

			public int Count { get { return num; } }

			public int LiveTime { get { return livetime; } }

			public string BackPackID { get; set; }

			public int Type { get; set; }

			/// <summary>
			/// An empty Id returns false without logging; a key missing from Data.Item.rawData
			/// returns false and logs an error.
			/// </summary>
			public bool TryGetItemData(out Data_Item itemData)
			{
				if (string.IsNullOrEmpty(Id))
				{
					itemData = null;
					return false;
				}

				var result = Data.Item.rawData.TryGetValue(Id, out itemData);
				if (!result)
				{
					DebugHelper.LogErrorFormat("Can't find item: [{0}]", Id);
				}

				return result;
			}
		}
	}
}
