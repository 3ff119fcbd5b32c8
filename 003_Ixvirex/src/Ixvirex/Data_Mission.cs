/*
 * Holds one mission row whose public fields are filled from the columns named in their DataMapping
 * attributes. OnLoaded then normalizes the notification and check-order columns and derives the
 * read-only 系統通知 flag, so that flag only holds a meaningful value after loading.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Mission : DataUnit
	{
	    [DataMapping("任務類型")] public int 任務類型;
        [DataMapping("任務名稱")] public string 任務名稱;
        [DataMapping("任務說明")] public string 任務說明;
        [DataMapping("群組")] public string 群組;
        [DataMapping("前置任務")] public string 前置任務;
        [DataMapping("等級下限")] public string 等級下限;
        [DataMapping("等級上限")] public string 等級上限;
        /// <summary>
        /// Marked Obsolete but still mapped, so the column keeps loading while any code that reads
        /// it gets a compiler warning.
        /// </summary>
        [DataMapping("開始時間")] [Obsolete("legacy field")] public string 開始時間;
        [DataMapping("結束時間")] [Obsolete("legacy field")] public string 結束時間;
        [DataMapping("任務判定條件1")] public string 任務判定條件1;
        [DataMapping("任務判定條件2")] public string 任務判定條件2;
        [DataMapping("任務參數1")] public string 任務參數1;
        [DataMapping("任務參數2")] public string 任務參數2;
        [DataMapping("獎勵類型1")] public int 獎勵類型1;
        [DataMapping("獎勵參數1")] public string 獎勵參數1;
        [DataMapping("數量1")] public int 數量1;
        [DataMapping("時效1")] public string 時效1;
        [DataMapping("獎勵類型2")] public int 獎勵類型2;
        [DataMapping("獎勵參數2")] public string 獎勵參數2;
        [DataMapping("數量2")] public int 數量2;
        [DataMapping("時效2")] public string 時效2;
        [DataMapping("獎勵類型3")] public int 獎勵類型3;
        [DataMapping("獎勵參數3")] public string 獎勵參數3;
        [DataMapping("數量3")] public int 數量3;
        [DataMapping("時效3")] public string 時效3;
        [DataMapping("前往類型")] public int 前往類型;
        [DataMapping("ICON圖號")] public string ICON圖號;
        [DataMapping("系統通知")] public int 系統通知RawData;
        [DataMapping("檢查順序")] public int 檢查順序;
        public bool 系統通知 { get; private set; } 
        
        public override void OnLoaded()
        {
            // The raw value passes through Tools.ConvertIntOverflow with 0 as the fallback. After
            // that, only exactly 1 turns the flag on; 0, 2 or -1 all leave it off.
            系統通知RawData = Tools.ConvertIntOverflow(系統通知RawData,0);
            系統通知 = 系統通知RawData == 1;
            檢查順序 = Tools.ConvertIntOverflow(檢查順序, 0);
        }
	}
}
