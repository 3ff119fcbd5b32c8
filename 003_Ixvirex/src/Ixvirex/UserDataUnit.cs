/*
 * Holds the signed-in player's profile and keeps it in step with server JSON. OnReadDict, an
 * override of SCommonResult, copies the top-level fields and hands the money, stamina, record,
 * mugshot and guide sections to the Update methods. Those methods fire OnMoneyUpdated or
 * OnStaminaUpdated as they go, and OnUserDataUpdated fires at the end. Money and stamina live in
 * fixed three-slot arrays that the named properties index into. The three events start with empty
 * handlers, so they are raised without null checks.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex
{
	/// <summary>
	/// The constructor runs Clear, so the strings and both arrays start from known values.
	/// </summary>
	[System.Serializable]
	public class UserDataUnit : SCommonResult
	{
		public class Record
		{
			public class Multi
			{
				public int win
				{
					get;
					set;
				}

				public float kd
				{
					get;
					set;
				}

				public int headshot
				{
					get;
					set;
				}

				public int player_kills
				{
					get;
					set;
				}

				public int one_game_kills
				{
					get;
					set;
				}

				public int grenade_kills
				{
					get;
					set;
				}

				public int total_assist
				{
					get;
					set;
				}

				public int max_assist
				{
					get;
					set;
				}
			}

			public class Single
			{
				public int prefect_stage
				{
					get;
					set;
				}

				public int all_medal
				{
					get;
					set;
				}

				public int own_medal
				{
					get;
					set;
				}
			}

			public UserDataUnit.Record.Multi multi = new UserDataUnit.Record.Multi();

			public UserDataUnit.Record.Single single = new UserDataUnit.Record.Single();
		}

		public class Mugshot
		{
			public int customized;

			public string url;

			/// <summary>
			/// A null or empty url marks the mugshot as not customized and clears it; any other url
			/// sets customized to 1.
			/// </summary>
			public void Change(string _url)
			{
				if (string.IsNullOrEmpty(_url))
				{
					this.customized = 0;
					this.url = string.Empty;
				}
				else
				{
					this.customized = 1;
					this.url = _url;
				}
			}
		}

		public class Guide
		{
			public bool member;

			public bool mission;

			public bool community;

			public bool store;
		}

		public class VipCard
		{
			public string card;

			public string product_id;

			public double until_time;
		}

		public string name;

		public string invite_code;

		public int invite_code_used;

		/// <summary>
		/// Slots: 0 is Diamond, 1 is Gold, 2 is NameChangingTicket.
		/// </summary>
		public int[] money = new int[3];

		/// <summary>
		/// Slots: 0 is current, 1 is next regaining, 2 is max, matching the three stamina
		/// properties.
		/// </summary>
		public int[] stamina = new int[3];

		public string userid;

		public string fuid;

		public int exp;

		public int level;

		public int vip;

		public UserDataUnit.Record record = new UserDataUnit.Record();

		public UserDataUnit.Mugshot mugshot = new UserDataUnit.Mugshot();

		public int tutorial;

		public UserDataUnit.Guide guide = new UserDataUnit.Guide();

		public int callback;

		public UserDataUnit.VipCard vipcard = new UserDataUnit.VipCard();


		public event UnityAction OnMoneyUpdated = delegate ()
		{
		};

		public event UnityAction OnStaminaUpdated = delegate ()
		{
		};

		public event UnityAction OnUserDataUpdated = delegate ()
		{
		};

		public UserDataUnit()
		{
			this.Clear();
		}

		/// <summary>
		/// Resets only identity, invite and wallet fields: invite_code_used to 1, money to 0 and
		/// stamina to 1. exp, level, vip, record, mugshot, guide, tutorial, callback and vipcard
		/// keep their values, and no event fires.
		/// </summary>
		public void Clear()
		{
			this.name = string.Empty;
			this.invite_code = string.Empty;
			this.invite_code_used = 1;
			this.money[0] = (this.money[1] = (this.money[2] = 0));
			this.stamina[0] = (this.stamina[1] = (this.stamina[2] = 1));
			this.userid = string.Empty;
			this.fuid = string.Empty;
		}

		public int Diamond
		{
			get
			{
				return this.money[0];
			}
		}

		public int Gold
		{
			get
			{
				return this.money[1];
			}
		}

		public int NameChangingTicket
		{
			get
			{
				return this.money[2];
			}
		}

		public int CurrentStamina
		{
			get
			{
				return this.stamina[0];
			}
			// Fires OnStaminaUpdated only when the value actually changes; the
			// NextStaminaRegaining setter below never fires it.
			set
			{
				if (this.stamina[0] != value)
				{
					this.stamina[0] = value;
					this.OnStaminaUpdated();
				}
			}
		}

		public int NextStaminaRegaining
		{
			get
			{
				return this.stamina[1];
			}
			set
			{
				if (this.stamina[1] != value)
				{
					this.stamina[1] = value;
				}
			}
		}

		public int MaxStamina
		{
			get
			{
				return this.stamina[2];
			}
			set
			{
				if (this.stamina[2] != value)
				{
					this.stamina[2] = value;
					this.OnStaminaUpdated();
				}
			}
		}

		public bool IsCallbackUser
		{
			get
			{
				return this.callback == 1;
			}
		}

		public bool HasVipCard
		{
			get
			{
				return !string.IsNullOrEmpty(this.vipcard.card);
			}
		}

		/// <summary>
		/// Updates only the slots the list provides; e.g. a one-element list [50] sets Diamond to
		/// 50 and leaves Gold and tickets unchanged. A null list zeroes all three, and
		/// OnMoneyUpdated fires in every case.
		/// </summary>
		public void UpdateMoney(List<object> list)
		{
			if (list != null)
			{
				if (list.Count > 0)
				{
					this.money[0] = ObjectUtility.GetIntValue<object>(list, 0, 0);
				}
				if (list.Count > 1)
				{
					this.money[1] = ObjectUtility.GetIntValue<object>(list, 1, 0);
				}
				if (list.Count > 2)
				{
					this.money[2] = ObjectUtility.GetIntValue<object>(list, 2, 0);
				}
			}
			else
			{
				this.money[0] = 0;
				this.money[1] = 0;
				this.money[2] = 0;
			}
			this.OnMoneyUpdated();
		}

		/// <summary>
		/// Same slot rules as the List&lt;object&gt; overload, without value conversion.
		/// </summary>
		public void UpdateMoney(List<int> list)
		{
			if (list != null)
			{
				if (list.Count > 0)
				{
					this.money[0] = list[0];
				}
				if (list.Count > 1)
				{
					this.money[1] = list[1];
				}
				if (list.Count > 2)
				{
					this.money[2] = list[2];
				}
			}
			else
			{
				this.money[0] = 0;
				this.money[1] = 0;
				this.money[2] = 0;
			}
			this.OnMoneyUpdated();
		}

		/// <summary>
		/// Adds without bounds, so a negative value subtracts and can take the balance below zero;
		/// OnMoneyUpdated always fires.
		/// </summary>
		public void AddDiamond(int _value)
		{
			this.money[0] += _value;
			this.OnMoneyUpdated();
		}

		/// <summary>
		/// All three values are replaced only when the list has at least three entries; a shorter
		/// or null list resets every slot to 1. Slot 1 is scaled by 1000, e.g. [5, 30, 10] stores
		/// 5, 30000 and 10, but the fallback stores a raw 1 there.
		/// </summary>
		public void UpdateStamina(List<object> list)
		{
			if (list != null && list.Count >= 3)
			{
				this.stamina[0] = ObjectUtility.GetIntValue<object>(list, 0, 1);
				this.stamina[1] = ObjectUtility.GetIntValue<object>(list, 1, 1) * 1000;
				this.stamina[2] = ObjectUtility.GetIntValue<object>(list, 2, 1);
			}
			else
			{
				this.stamina[0] = 1;
				this.stamina[1] = 1;
				this.stamina[2] = 1;
			}
			this.OnStaminaUpdated();
		}

		/// <summary>
		/// A missing key keeps the previous value, because the current value is passed as the
		/// default. Server names differ from property names: assist fills total_assist,
		/// one_game_assist fills max_assist and perfect_stage fills prefect_stage. No event fires
		/// here.
		/// </summary>
		public void UpdateRecord(Dictionary<string, object> _dict)
		{
			Dictionary<string, object> dictionaryValue = ObjectUtility.GetDictionaryValue<string, object>(_dict, "multi", null);
			if (dictionaryValue != null)
			{
				this.record.multi.win = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "win", this.record.multi.win);
				this.record.multi.kd = ObjectUtility.GetFloatValue<string, object>(dictionaryValue, "kd", this.record.multi.kd);
				this.record.multi.headshot = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "headshot", this.record.multi.headshot);
				this.record.multi.player_kills = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "player_kills", this.record.multi.player_kills);
				this.record.multi.one_game_kills = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "one_game_kills", this.record.multi.one_game_kills);
				this.record.multi.total_assist = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "assist", this.record.multi.total_assist);
				this.record.multi.max_assist = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "one_game_assist", this.record.multi.max_assist);
				this.record.multi.grenade_kills = ObjectUtility.GetIntValue<string, object>(dictionaryValue, "grenade_kills", this.record.multi.grenade_kills);
			}
			Dictionary<string, object> dictionaryValue2 = ObjectUtility.GetDictionaryValue<string, object>(_dict, "single", null);
			if (dictionaryValue2 != null)
			{
				this.record.single.prefect_stage = ObjectUtility.GetIntValue<string, object>(dictionaryValue2, "perfect_stage", this.record.single.prefect_stage);
				this.record.single.all_medal = ObjectUtility.GetIntValue<string, object>(dictionaryValue2, "all_medal", this.record.single.all_medal);
				this.record.single.own_medal = ObjectUtility.GetIntValue<string, object>(dictionaryValue2, "own_medal", this.record.single.own_medal);
			}
		}

		/// <summary>
		/// Unlike UpdateRecord, absent keys reset customized to 0 and url to empty instead of
		/// keeping the old values.
		/// </summary>
		public void UpdateMugshot(Dictionary<string, object> _dict)
		{
			this.mugshot.customized = ObjectUtility.GetIntValue<string, object>(_dict, "customized", 0);
			this.mugshot.url = ObjectUtility.GetStringValue<string, object>(_dict, "url", string.Empty);
		}

		/// <summary>
		/// A null section turns every flag false; a flag is true only for the value 1.
		/// </summary>
		private void UpdateGuide(Dictionary<string, object> _dict)
		{
			bool flag = _dict != null;
			this.guide.member = (flag && ObjectUtility.GetIntValue<string, object>(_dict, "member", 0) == 1);
			this.guide.mission = (flag && ObjectUtility.GetIntValue<string, object>(_dict, "mission", 0) == 1);
			this.guide.community = (flag && ObjectUtility.GetIntValue<string, object>(_dict, "community", 0) == 1);
			this.guide.store = (flag && ObjectUtility.GetIntValue<string, object>(_dict, "store", 0) == 1);
		}


		/// <summary>
		/// Scalar fields fall back to their current values when absent, but tutorial defaults to 4
		/// and callback to 0, so a payload without them resets both. Nested sections are touched
		/// only when their key is present, and vipcard is never read here.
		/// </summary>
		protected override void OnReadDict(Dictionary<string, object> dict)
		{
			this.name = ObjectUtility.GetStringValue<string, object>(dict, "name", this.name);
			this.invite_code = ObjectUtility.GetStringValue<string, object>(dict, "invite_code", this.invite_code);
			this.invite_code_used = ObjectUtility.GetIntValue<string, object>(dict, "invite_code_used", this.invite_code_used);
			this.userid = ObjectUtility.GetStringValue<string, object>(dict, "userid", this.userid);
			this.fuid = ObjectUtility.GetStringValue<string, object>(dict, "fuid", this.fuid);
			this.exp = ObjectUtility.GetIntValue<string, object>(dict, "exp", this.exp);
			this.level = ObjectUtility.GetIntValue<string, object>(dict, "level", this.level);
			this.vip = ObjectUtility.GetIntValue<string, object>(dict, "vip", this.vip);
			if (dict.ContainsKey("money"))
			{
				this.UpdateMoney(ObjectUtility.GetListValue<string, object>(dict, "money", null));
			}
			if (dict.ContainsKey("stamina"))
			{
				this.UpdateStamina(ObjectUtility.GetListValue<string, object>(dict, "stamina", null));
			}
			if (dict.ContainsKey("record"))
			{
				this.UpdateRecord(ObjectUtility.GetDictionaryValue<string, object>(dict, "record", null));
			}
			if (dict.ContainsKey("mugshot"))
			{
				this.UpdateMugshot(ObjectUtility.GetDictionaryValue<string, object>(dict, "mugshot", null));
			}
			this.tutorial = ObjectUtility.GetIntValue<string, object>(dict, "tutorial", 4);
			this.callback = ObjectUtility.GetIntValue<string, object>(dict, "callback", 0);
			if (dict.ContainsKey("guide"))
			{
				this.UpdateGuide(ObjectUtility.GetDictionaryValue<string, object>(dict, "guide", null));
			}
			// Fires after any money or stamina events raised above.
			this.OnUserDataUpdated();
		}
	}
}
