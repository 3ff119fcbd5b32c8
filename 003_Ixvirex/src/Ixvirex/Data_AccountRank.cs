/*
 * Account-rank table row holding the cumulative experience and action stamina for each rank.
 */
using System;
using Ixvirex;

namespace Ixvirex
{
    [Serializable]
    public class Data_AccountRank : DataUnit
    {
        [DataMapping("累積經驗值")]
        public int 累積經驗值;

        [DataMapping("行動體力")]
        public int 行動體力;
    }
}
