/*
 * Holds one supporter's contribution parsed from a server dictionary: name, item id and amount,
 * read once in the constructor and never set elsewhere.
 */
using System.Collections.Generic;
using System.Text;

namespace Ixvirex
{
	public class WeaponMaterialSupportData
	{
		public string Nickname
		{
			get; // 支援者小名片
			private set;
		}

		public string ItemId
		{
			get;
			private set;
		}

		public int Amount
		{
			get; // 數量(支援)
			private set;
		}

		public WeaponMaterialSupportData(Dictionary<string, object> dict)
		{
			this.Nickname = DataExtension.GetString(dict, "name");
			this.ItemId = DataExtension.GetString(dict, "item_id");
			this.Amount = DataExtension.GetInt(dict, "amount");
		}
	}
}
