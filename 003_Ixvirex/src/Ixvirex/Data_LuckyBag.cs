/*
 * Holds one lucky bag row as an array of Content entries, each describing a reward's type, value,
 * tag, amount, valid days and tag icon.
 */
using System;

namespace Ixvirex
{
	[Serializable]
	public class Data_LuckyBag : DataUnit
	{
		public Content[] content;

		[Serializable]
		public class Content
		{
			public int Type;
			public string Value;
			public string Tag;
			public int Amount;
			public int ValidDays;
			public int TagIcon;
		}
	}
}
