/*
 * Ballistic table row: a cooldown, three strength tiers (R1 to R3), and an accuracy value kept as
 * a raw string. Each tier pairs a required shot count with horizontal and vertical minimum and
 * maximum angles.
 */
using System;
using Ixvirex;

// 彈道表

namespace Ixvirex
{
    [Serializable]
    public class Data_Ballistic : DataUnit
    {
        [DataMapping("彈道說明")]
        public string 彈道說明;
        
        [DataMapping("冷卻時間")]
        public int 冷卻時間;

        // 強度一
        [DataMapping("R1需求發數")]
        public int R1需求發數;

        /// <summary>
        /// Each tier lists its maximum angle before its minimum, so code that reads them must not
        /// assume a min-then-max order.
        /// </summary>
        [DataMapping("R1水平最大角")]
        public float R1水平最大角;

        [DataMapping("R1水平最小角")]
        public float R1水平最小角;

        [DataMapping("R1垂直最大角")]
        public float R1垂直最大角;

        [DataMapping("R1垂直最小角")]
        public float R1垂直最小角;

        // 強度二
        [DataMapping("R2需求發數")]
        public int R2需求發數;

        [DataMapping("R2水平最大角")]
        public float R2水平最大角;

        [DataMapping("R2水平最小角")]
        public float R2水平最小角;

        [DataMapping("R2垂直最大角")]
        public float R2垂直最大角;

        [DataMapping("R2垂直最小角")]
        public float R2垂直最小角;

        // 強度三
        [DataMapping("R3需求發數")]
        public int R3需求發數;

        [DataMapping("R3水平最大角")]
        public float R3水平最大角;

        [DataMapping("R3水平最小角")]
        public float R3水平最小角;

        [DataMapping("R3垂直最大角")]
        public float R3垂直最大角;

        [DataMapping("R3垂直最小角")]
        public float R3垂直最小角;

        /// <summary>
        /// 精準度 stays a string because this class does no parsing, so any numeric use must convert
        /// it first.
        /// </summary>
        [DataMapping("精準度")]
        public string 精準度;

    }
}
