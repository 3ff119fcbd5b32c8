/*
 * Holds one reward notification: its type and the backpack entries to hand out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify
{
	public class RewardsNotifyData
	{
		public class Item
		{
			public string BackpackID;
			public string ItemID;
			public int Count;
		}

		public RewardsNotifyType Type;
		public List<Item> Items = new List<Item>();
	}
}
