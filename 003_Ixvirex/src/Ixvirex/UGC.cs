/*
 * Declares serializable message types for server traffic: S-prefixed responses deriving from
 * SCommonResult, C-prefixed request bodies, and shared records for backpack items, guilds, members
 * and applicants. Most are plain public fields with defaults. SInputInviteCode alone has decoding
 * logic, turning its raw money and item lists into typed lists.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;


namespace Ixvirex
{
	/// <summary>
	/// Result of rename.
	/// </summary>
	[Serializable]
	public class SRename : SCommonResult
	{
		/// <summary>
		/// Current name.
		/// </summary>
		public string name;

		/// <summary>
		/// Total money I have now.
		/// </summary>
		public int[] money;
	}

	/// <summary>
	/// 輸入邀請碼之返回值
	/// </summary>
	[Serializable]
	public class SInputInviteCode : SCommonResult
	{
		/// <summary>
		/// Id and Count expose item_id and item_num for IRewardItem; left_time has no property.
		/// </summary>
		[Serializable]
		public class Item : UI.Lobby.IRewardItem
		{
			public string item_id;
			public int item_num;
			public int left_time;

			public string Id { get { return item_id; } }
			public int Count { get { return item_num; } }
			public string BackPackID { get; set; }
			public int Type { get; set; }
		}

		public List<Item> DecodedItems { get; private set; }

		public List<int> DecodedCurrencys { get; private set; }

		public bool HasCurrency { get; private set; }

		public bool HasItem { get; private set; }

		public List<UI.Lobby.IRewardItem> Rewards { get; private set; }

		/// <summary>
		/// When the inherited result is 0 the method returns at once, leaving every property at its
		/// default: null lists and false flags.
		/// </summary>
		protected override void OnReadDict(Dictionary<string, object> _dict)
		{
			if (result == 0)
				return;

			// Missing money or item keys fall back to empty lists, so both flags become false and
			// the decoded lists are empty but non-null.
			var currencys = _dict.GetListValue("money", new List<object>());
			var items = _dict.GetListValue("item", new List<object>());

			HasCurrency = currencys.Count > 0;
			HasItem = items.Count > 0;

			var decodedCurrencys = new List<int>();
			for (int i = 0; i < currencys.Count; ++i)
			{
				// Example: money [100, 5] gives DecodedCurrencys [100, 5] and HasCurrency true.
				var money = Tools.ToInt32(currencys[i]);
				decodedCurrencys.Add(money);
			}
			DecodedCurrencys = decodedCurrencys;

			var decodedItems = new List<SInputInviteCode.Item>();
			var rewards = new List<UI.Lobby.IRewardItem>();
			for (int i = 0; i < items.Count; ++i)
			{
				// Each item entry is a list ordered id, count, left time; a non-string id comes
				// out null through the as cast.
				var item = items[i] as List<object>;

				var target =  new Item()
				{
					item_id = item[0] as string,
					item_num = Tools.ToInt32(item[1]),
					left_time = Tools.ToInt32(item[2])
				};

				decodedItems.Add(target);
				// The same Item object goes into both lists, so a BackPackID or Type set through
				// Rewards also shows in DecodedItems.
				rewards.Add(target);
			}
			DecodedItems = decodedItems;
			Rewards = rewards;
		}
	}

	[Serializable]
	public class BackpackUnit : System.Object
	{

		[Serializable]
		public class ItemExtra
		{
			[Serializable] 
			public class ExtendStatusLevel
			{
				/// <summary>
				/// Every extend-status level starts at 1, as does ItemExtra.level.
				/// </summary>
				public int damage = 1;
				public int penetrate = 1;
				public int critical = 1;
				public int rate = 1;
				public int clip = 1;
				public int reload = 1;
				public int preheat = 1;
				public int blast = 1;
			}
			[Serializable] public class ExtendStatus
			{
				public float damage;
				public float penetrate;
				public float critical;
				public float rate;
				public float clip;
				public float reload;
				public float preheat;
				public float blast;
			}


			public int level = 1;
			public int exp;
			public int reinforce;
			public int firepower;
			public int @lock;//lock is a keyword
			public ExtendStatusLevel extend_status_level;
			public ExtendStatus extend_status;

		}

		public string item_id = string.Empty;
		public int[] item_type; // configured Item_Type
		public int ctime ;       // create time
		public int item_num; 	// items number
		/// <summary>
		/// left_type starts at 1 while the other counters start at 0.
		/// </summary>
		public int left_type = 1;
		public int left_time;    // time expired  (unix time second)
		public ItemExtra item_extra;     // item's attributes
		public string equiped = string.Empty; // show the character this item is equiped
		public string id = string.Empty;

	}

	[Serializable]
	public class SBackpack_refresh : SCommonResult
	{
		public BackpackUnit[] backpack = new BackpackUnit[0];       
	}

	[Serializable]
	public class SCreate_push : SCommonResult
	{
		/// <summary>
		/// rtime starts at -1, and the strings and param array start empty rather than null.
		/// </summary>
		public int rtime = -1;
		public string message_id = string.Empty;
		public string id = string.Empty;
		public string title = string.Empty;
		public string[] param = new string[0];
	}

	[Serializable]
	public class SPayment_gift : SCommonResult
	{
		public BackpackUnit[] backpack = new BackpackUnit[0];
	}


	/// <summary>
	/// 記錄聯繫人相關數據.
	/// </summary>
	public class FacebookData
	{
		public int InviteCount = 0;// 被邀請成功人數

		public int MaxInviteCount = 0;// 每日最大邀請數

		public int CoinCount = 0;

		public int ShowFriendCount = 0;
	}

	#region Guild

	/// <summary>
	/// SGuildList and SGuildSearch share the Guilds array shape; SGuildDetail and SGuildCreate each
	/// return one GuildUnit.
	/// </summary>
	[System.Serializable]
	public class SGuildList : SCommonResult
	{
		public Guilds[] guilds;
	}
	[System.Serializable]
	public class SGuildSearch : SCommonResult
	{
		public Guilds[] guilds;
	}

	[System.Serializable]
	public class SGuildDetail : SCommonResult
	{
		public GuildUnit guild;
	}

	[System.Serializable]
	public class SGuildMemberList : SCommonResult
	{
		public GuildMembers[] members;
	}

	[System.Serializable]
	public class SGuildCreate : SCommonResult
	{
		public GuildUnit guild;
	}

	/// <summary>
	/// SApplyFor and SLeave add nothing, so only the inherited result fields come back.
	/// </summary>
	[System.Serializable]
	public class SApplyFor : SCommonResult
	{
	}


	[System.Serializable]
	public class SApplyList : SCommonResult
	{
		public MemberApply[] members;
	}


	[System.Serializable]
	public class SMemberApply : SCommonResult
	{
		public MemberApply[] members;
	}


	[System.Serializable]
	public class SMemberRefuse : SCommonResult
	{
		public MemberApply[] members;
	}

	[System.Serializable]
	public class SMemberKick : SCommonResult
	{
		public GuildMembers[] members;
	}

	[System.Serializable]
	public class SGuildJob : SCommonResult
	{
		public GuildMembers[] members;
	}

	[System.Serializable]
	public class SLeave : SCommonResult
	{
	}
	#endregion



	#region Guild_Client->Server

	[System.Serializable]
	public class CGuildSearch
	{
		public string name;
	}


	[System.Serializable]
	public class CGuildDetail
	{
		public string guild_id;
	}


	[System.Serializable]
	public class CMemberList
	{
		public string guild_id;
	}

	[System.Serializable]
	public class CGuildCreate
	{
		public string name = string.Empty;
		/// <summary>
		/// icon holds six empty strings, the same six-slot shape as GuildUnit.icon and Guilds.icon.
		/// </summary>
		public string[] icon = new string[]{ string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		public string introduce = string.Empty;
		public string msg = string.Empty;
		public int apply_for = 0;           //Permission to join(0:confirmation>0:automatic)
		public int member_invite	= 0;       //To invite members(0:master>0:all)
	}

	[System.Serializable]
	public class CGuildApplyFor
	{
		public string guild;
	}

	[System.Serializable]
	public class CMemberApply
	{
		//******成员ID******
		public string fuid;
	}

	[System.Serializable]
	public class CMemberRefuse
	{
		//******成员ID******
		public string fuid;
	}

	[System.Serializable]
	public class CMemberKick
	{
		//******成员ID******
		public string fuid;
	}

	[System.Serializable]
	public class CGuildJob
	{
		//******成员ID******
		public string fuid;
		//******职务******
		public int job;
	}

	#endregion


	#region Guild_Common

	[System.Serializable]
	public class GuildUnit : object
	{
		public string guild_id = string.Empty;
		public string name = string.Empty;
		public string master = string.Empty;
		/// <summary>
		/// These defaults, level 99, exp 1 of 100 and members 10 of 10, remain for any field that
		/// is not assigned.
		/// </summary>
		public int level = 99;
		public int[] exp = new int[] { 1, 100 };      // Present / Full
		public int[] member = new int[] { 10, 10 };    // Present / Full
		public string[] icon = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		public string introduce = string.Empty;
		public string msg = string.Empty;
	}

	[System.Serializable]   
	public class Guilds
	{
		public int level = 0;
		public string guild_id = string.Empty;
		public string name = string.Empty;
		public string master = string.Empty;
		/// <summary>
		/// member defaults to two zeros, in the same present/full order as GuildUnit.member.
		/// </summary>
		public int[] member = new int[2];    // Present / Full
		public string[] icon = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
	}

	[System.Serializable]
	public class GuildMembers
	{
		public string fuid = string.Empty;
		public string pic_url = string.Empty;
		public string name = string.Empty;
		public int level = 0;
		public int medal = 0;
		public int job = 0;
	}

	[System.Serializable]
	public class MemberApply
	{
		public string pic_url = string.Empty;
		public string name = string.Empty;
		public string main_role = string.Empty;
		public string fuid = string.Empty;
	}

	#endregion




	[Serializable]
	public class LobbySimpleRankData
	{
		public RankGroupType RankGroup;
		/// <summary>
		/// Score and NextRankScore are strings rather than numbers, and RankRecord starts null.
		/// </summary>
		public string Score;
		public string NextRankScore;
		public int Rank;
		public bool IsOpening;
		public Dictionary<RankGroupType, int> RankRecord;
	}

	[Serializable]
	public class SVipCard : SCommonResult
	{
		public string card;
		public string product_id;
		/// <summary>
		/// until_time is a double, unlike the int times used in the other messages.
		/// </summary>
		public double until_time;
	}
}
