/*
 * Daily attendance reward row with one reward type, parameter, amount and day count, plus a helper
 * that resolves the reward item.
 */
using System;

namespace Ixvirex
{
    /// <summary>
    /// 每日獎勵Data
    /// </summary>
    [Serializable]
    public class Data_Attendance : DataUnit
    {
        [DataMapping("獎勵類型1")]        
        public int 獎勵類型1;

        [DataMapping("獎勵參數1")]        
        public string 獎勵參數1;

        [DataMapping("數量1")]
        public int 數量1;

        [DataMapping("天數1")]
        public int 天數1;

        /// <summary>
        /// Zero and negative day counts are both treated as permanent.
        /// </summary>
        public bool IsForever { get { return 0 >= 天數1; } }

        public bool TryGetItemData(out Ixvirex.Data_Item itemData)
        {
            // 獎勵參數1 is used directly as the item table key; a miss logs an error and returns false
            // with itemData at its default.
            bool ret = Ixvirex.Data.Item.rawData.TryGetValue(獎勵參數1, out itemData);
            if (!ret)
            {
                DebugHelper.LogErrorFormat("Can't find item: [{0}]", 獎勵參數1);
            }

            return ret;
        }
    }
}
