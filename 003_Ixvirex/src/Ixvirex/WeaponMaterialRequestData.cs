/*
 * Represents a friend's request for a weapon material, parsed from a server dictionary, and orders
 * such requests for display. CompareTo checks the player's backpack through ClientData on every
 * comparison, so a sort reflects the inventory at that moment.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex
{
	public class WeaponMaterialRequestData : System.IComparable<WeaponMaterialRequestData>
	{
		public string UId
		{
			get;
			private set;
		}

		public string ItemId
		{
			get;
			private set;
		}

		public string Nickname
		{
			get; // 材料requests提出人的名字(好友
			private set;
		}

		public int Level
		{
			get;// 材料requests提出人的等級(好友)
			private set;
		}

		public int[] Amount
		{
			get; private set; //數量(使用)
		}

		public int[] Support
		{
			get; private set; //數量(支援)
		}


		public int CreateUnixTime // 訊息第一筆產生時間
		{
			get;
			private set;
		}


		public int Until // 訊息結束時間
		{
			get;
			private set;
		}

		/// <summary>
		/// amount and support are read as two-slot arrays; a missing list or missing element
		/// becomes 0.
		/// </summary>
		public WeaponMaterialRequestData(Dictionary<string, object> dict)
		{
			this.UId = DataExtension.GetString(dict, "fuid");
			this.ItemId = DataExtension.GetString(dict, "item_id");
			this.Nickname = DataExtension.GetString(dict, "name");
			this.Level = DataExtension.GetInt(dict, "level");
			List<object> listValue = ObjectUtility.GetListValue<string, object>(dict, "amount", null);
			this.Amount = new int[2];
			this.Amount[0] = ((listValue != null && listValue.Count > 0) ? Tools.ToInt32(listValue[0]) : 0);
			this.Amount[1] = ((listValue != null && listValue.Count > 1) ? Tools.ToInt32(listValue[1]) : 0);
			listValue = ObjectUtility.GetListValue<string, object>(dict, "support", null);
			this.Support = new int[2];
			this.Support[0] = ((listValue != null && listValue.Count > 0) ? Tools.ToInt32(listValue[0]) : 0);
			this.Support[1] = ((listValue != null && listValue.Count > 1) ? Tools.ToInt32(listValue[1]) : 0);
			this.CreateUnixTime = ObjectUtility.GetIntValue<string, object>(dict, "ctime", 0);
			this.Until = ObjectUtility.GetIntValue<string, object>(dict, "until", 0);
		}

		/// <summary>
		/// Requests the player can help with come first: the item is in the backpack and Support[0]
		/// is below Support[1]. Among those, the larger backpack count wins, e.g. 5 held sorts
		/// before 2 held. Ties and all remaining requests are ordered newest CreateUnixTime first.
		/// </summary>
		public int CompareTo(WeaponMaterialRequestData other)
		{
			int itemCountInBackpack = ClientData.Instance.GetItemCountInBackpack(this.ItemId, null);
			bool canSupportThis = itemCountInBackpack > 0 && this.Support[0] < this.Support[1];
			int otherItemCountInBackpack = ClientData.Instance.GetItemCountInBackpack(other.ItemId, null);
			bool canSupportOther = otherItemCountInBackpack > 0 && other.Support[0] < other.Support[1];
			if (canSupportThis)
			{
				if (canSupportOther)
				{
					int byCount = otherItemCountInBackpack.CompareTo(itemCountInBackpack);
					if (byCount == 0)
					{
						return other.CreateUnixTime.CompareTo(this.CreateUnixTime);
					}
					return byCount;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				if (canSupportOther)
				{
					return 1;
				}
				return other.CreateUnixTime.CompareTo(this.CreateUnixTime);
			}
		}

		/// <summary>
		/// Assigns the other object's arrays rather than copies, so later changes such as
		/// MarkAsComplete affect both objects.
		/// </summary>
		public void UpdateAmount(WeaponMaterialRequestData data)
		{
			this.Amount = data.Amount;
			this.Support = data.Support;
		}

		/// <summary>
		/// Raises Amount[0] to Amount[1], e.g. [3, 10] becomes [10, 10]; Support is untouched.
		/// </summary>
		public void MarkAsComplete()
		{
			this.Amount[0] = this.Amount[1];
		}
	}
}
