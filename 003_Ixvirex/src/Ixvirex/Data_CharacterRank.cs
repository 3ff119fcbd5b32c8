/*
 * Character-rank table row holding only the cumulative experience for each rank.
 */
using System;

namespace Ixvirex
{
    [Serializable]
    public class Data_CharacterRank : DataUnit
    {
        [DataMapping("累積經驗值")]
        public int 累積經驗值;
    }
}
