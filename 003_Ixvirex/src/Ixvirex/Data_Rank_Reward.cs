/*
 * Holds one ranking-reward row with up to three 類別/id/數量 reward triples. OnLoaded resets 判斷2 and
 * 索引 to 0 when either loads at an int limit.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Rank_Reward : DataUnit
	{
        [DataMapping("PK")]
        public string PK;
        [DataMapping("獎盃階層")]
        public string 獎盃階層;
        [DataMapping("獎勵類別")]
        public string 獎勵類別;
        [DataMapping("判斷1")]
        public int 判斷1;
        [DataMapping("判斷2")]
        public int 判斷2;
        [DataMapping("排序")]
        public int 排序;
        [DataMapping("索引")]
        public int 索引;
        [DataMapping("類別1")]
        public int 類別1;
        [DataMapping("id1")]
        public string id1;
        [DataMapping("數量1")]
        public int 數量1;
        [DataMapping("類別2")]
        public int 類別2;
        [DataMapping("id2")]
        public string id2;
        [DataMapping("數量2")]
        public int 數量2;
        [DataMapping("類別3")]
        public int 類別3;
        [DataMapping("id3")]
        public string id3;
        [DataMapping("數量3")]
        public int 數量3;
        [DataMapping("說明")]
        public string 說明;

        public override void OnLoaded()
        {
            // A value equal to int.MaxValue or int.MinValue becomes 0, and anything else,
            // negatives included, is kept. 判斷1 and the other int columns get no such reset.
            判斷2 = 判斷2 == int.MaxValue || 判斷2 == int.MinValue ? 0 : 判斷2;
            索引 = 索引 == int.MaxValue || 索引 == int.MinValue ? 0 : 索引;
        }
	}		  
}
