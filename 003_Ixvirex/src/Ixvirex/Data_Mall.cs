/*
 * Holds one mall product row: the item it sells, display and sort data, purchase limits, up to
 * four price tiers and a time-limited offer. Each field is tied to a column by its DataMapping
 * key, which differs from the field's own name.
 */
using System;

namespace Ixvirex
{
	[Serializable]
	public class Data_Mall : DataUnit
	{
		// 通用
		[DataMapping("是否上架")] public bool OnShop;
		[DataMapping("商品分頁")] public string Category;
		[DataMapping("排序")] public string SortOrder;
		[DataMapping("商品名稱")] public string ItemName;
		[DataMapping("道具編號")] public string ItemID;
		[DataMapping("標籤")] public string Tag;
		[DataMapping("限購索引")] public string LimitedIndex;
		[DataMapping("限購上限")] public string LimitedNum;
		/// <summary>
		/// FreeCD is an int and OnShop a bool. Most other columns, including counts, prices and
		/// limits, are kept as strings, so readers have to parse them.
		/// </summary>
		[DataMapping("免費冷卻秒數")] public int FreeCD;

		//商品售價表
		[DataMapping("天數1")] public string ValidDay1;
		/// <summary>
		/// Tiers 1 to 4 repeat the same five columns (days, count, gold, diamond, discount) and
		/// differ only in the numeric suffix.
		/// </summary>
		[DataMapping("數量1")] public string Count1;
		[DataMapping("戰幣價格1")] public string Gold1;
		[DataMapping("鑽石價格1")] public string Diamond1;
		[DataMapping("折扣1")] public string Discount1;
		[DataMapping("天數2")] public string ValidDay2;
		[DataMapping("數量2")] public string Count2;
		[DataMapping("戰幣價格2")] public string Gold2;
		[DataMapping("鑽石價格2")] public string Diamond2;
		[DataMapping("折扣2")] public string Discount2;
		[DataMapping("天數3")] public string ValidDay3;
		[DataMapping("數量3")] public string Count3;
		[DataMapping("戰幣價格3")] public string Gold3;
		[DataMapping("鑽石價格3")] public string Diamond3;
		[DataMapping("折扣3")] public string Discount3;
		[DataMapping("天數4")] public string ValidDay4;
		[DataMapping("數量4")] public string Count4;
		[DataMapping("戰幣價格4")] public string Gold4;
		[DataMapping("鑽石價格4")] public string Diamond4;
		[DataMapping("折扣4")] public string Discount4;

		// 限時
		[DataMapping("限時折扣價格")] public string LimitOffPrice;
		/// <summary>
		/// The limited-offer price, percent and time fields are plain strings; nothing here parses
		/// them.
		/// </summary>
		[DataMapping("限時折扣%數")] public string LimitOffPercent;
		[DataMapping("限時優惠開始")] public string LimitOffStart;
		[DataMapping("限時優惠結束")] public string LimitOffEnd;
		[DataMapping("限時上架")] public string LimitOnShopDate;
		[DataMapping("限時下架")] public string LimitOffShopDate;

		[DataMapping("備註")] public string Comment;

		// 是否推薦
		[DataMapping("是否推薦")]
		public int IsRecommended;
	}
}
