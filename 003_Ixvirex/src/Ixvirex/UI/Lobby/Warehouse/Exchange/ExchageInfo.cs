/*
 * Value struct holding one exchange entry's item ID, icon path, names and required count.
 */
using UnityEngine;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
	public struct ExchageInfo
	{
		public string ItemID;
		public string ItemIconPath;
		public string ExchangeItemName;
		public int RequireCount;
		public string MaterialName;
	}
}
