/*
 * Map NPC AI table row. It holds role, weapon, levels, a random skin range, per-skill cast rates,
 * a roll rate and an HP multiplier. A post-load hook converts the raw column values.
 */
using System;
using Ixvirex;
// 地圖NPC資料表

namespace Ixvirex
{
    [Serializable]
    public class Data_Character_AI : DataUnit
    {
        [DataMapping("PK")]
        public string PK;

        [DataMapping("群組")]
        public int 群組;

        [DataMapping("AI類型")]
        public string AI類型;

        [DataMapping("角色")]
        public string 角色;

        [DataMapping("等級")]
        public int 等級;

        [DataMapping("武器")]
        public string 武器;


        [DataMapping("隨機skin最小值")]
        public int 隨機skin最小值;

        [DataMapping("隨機skin最大值")]
        public int 隨機skin最大值;

        [DataMapping("武器等級")]
        public int 武器等級;

		[DataMapping("技能1等級")]
        public int 技能1等級;

		[DataMapping("技能2等級")]
        public int 技能2等級;

		[DataMapping("技能3等級")]
        public int 技能3等級;

        [DataMapping("技能1發招率")]
        public int 技能1發招率;

        [DataMapping("技能2發招率")]
        public int 技能2發招率;

        [DataMapping("技能3發招率")]
        public int 技能3發招率;

        [DataMapping("翻滾率")]
        public int 翻滾率;

        [DataMapping("血量倍率")]
        public float 血量倍率;

        [DataMapping("是否必出")]
        public string 是否必出RawData;

        /// <summary>
        /// 是否必出...
        /// </summary>
        public bool 是否必出 { get; private set; }

        /// <summary>
        /// 資料裝載後的額外處理函式...
        /// </summary>
        public override void OnLoaded()
        {
            // Only the exact string "1" counts as true; "true", " 1" and an empty value all give
            // false.
            是否必出 = 是否必出RawData == "1" ? true : false;

            // 血量倍率 is reassigned through Tools.ConvertFloatException with 0f as the second
            // argument, so its final value depends on that helper and not on the raw column alone.
            血量倍率 = Tools.ConvertFloatException(血量倍率, 0f);
        }
    }
}
