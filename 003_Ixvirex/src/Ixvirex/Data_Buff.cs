/*
 * Field-buff table row. It holds an icon, targeting flags for humans and minor monsters,
 * visual-effect settings, a radius and tick interval, and a coexistence setting. It also has four
 * command slots, each with a name, a number and six integer arguments. Everything is plain data
 * mapped from table columns, and no logic runs here.
 */
using System;
using Ixvirex;

// 場上Buff表

namespace Ixvirex
{
    [Serializable]
    public class Data_Buff : DataUnit
    {
        [DataMapping("ICON圖號")]
        public string ICON圖號;

        [DataMapping("名稱")]
        public string 名稱;

        [DataMapping("BUFF類型")]
        public string BUFF類型;

        /// <summary>
        /// These are two independent flags, so a buff can apply to humans, to minor monsters, to
        /// both, or to neither.
        /// </summary>
        [DataMapping("是否對人類有效")]
        public bool 是否對人類有效;

        [DataMapping("是否對小怪有效")]
        public bool 是否對小怪有效;

        [DataMapping("隨Skin更換效果")]
        public bool 隨Skin更換效果;


        [DataMapping("特效顯示群組")]
        public int 特效顯示群組;

        [DataMapping("獲得特效")]
        public string 獲得特效;

        [DataMapping("子特效開關")]
        public int 子特效開關;
    
        /// <summary>
        /// 效果半徑 and 作用間隔 are floats here, unlike the int 作用間隔 in the character skill table.
        /// </summary>
        [DataMapping("效果半徑")]
        public float 效果半徑;

        [DataMapping("作用間隔")]
        public float 作用間隔;

        /// <summary>
        /// The field name differs from its column: the column is identified by the DataMapping
        /// string 同編號並存, not by the name Coexist.
        /// </summary>
        [DataMapping("同編號並存")]
        public int Coexist;


        /// <summary>
        /// This is command slot 1 of 4. Slots 2 to 4 repeat the same eight-field layout of name,
        /// number and six int arguments, so adding a slot means copying all eight fields with
        /// matching column strings.
        /// </summary>
        [DataMapping("指令1圖名")]
        public string 指令1圖名;

        [DataMapping("指令1編號")]
        public int 指令1編號;

        [DataMapping("指令1變數1")]
        public int 指令1變數1;

        [DataMapping("指令1變數2")]
        public int 指令1變數2;

        [DataMapping("指令1變數3")]
        public int 指令1變數3;

        [DataMapping("指令1變數4")]
        public int 指令1變數4;

        [DataMapping("指令1變數5")]
        public int 指令1變數5;

        [DataMapping("指令1變數6")]
        public int 指令1變數6;

        // 指令2

        [DataMapping("指令2圖名")]
        public string 指令2圖名;

        [DataMapping("指令2編號")]
        public int 指令2編號;

        [DataMapping("指令2變數1")]
        public int 指令2變數1;

        [DataMapping("指令2變數2")]
        public int 指令2變數2;

        [DataMapping("指令2變數3")]
        public int 指令2變數3;

        [DataMapping("指令2變數4")]
        public int 指令2變數4;

        [DataMapping("指令2變數5")]
        public int 指令2變數5;

        [DataMapping("指令2變數6")]
        public int 指令2變數6;

        // 指令3

        [DataMapping("指令3圖名")]
        public string 指令3圖名;

        [DataMapping("指令3編號")]
        public int 指令3編號;

        [DataMapping("指令3變數1")]
        public int 指令3變數1;

        [DataMapping("指令3變數2")]
        public int 指令3變數2;

        [DataMapping("指令3變數3")]
        public int 指令3變數3;

        [DataMapping("指令3變數4")]
        public int 指令3變數4;

        [DataMapping("指令3變數5")]
        public int 指令3變數5;

        [DataMapping("指令3變數6")]
        public int 指令3變數6;

        
        // 指令4
        [DataMapping("指令4圖名")]
        public string 指令4圖名;

        [DataMapping("指令4編號")]
        public int 指令4編號;

        [DataMapping("指令4變數1")]
        public int 指令4變數1;

        [DataMapping("指令4變數2")]
        public int 指令4變數2;

        [DataMapping("指令4變數3")]
        public int 指令4變數3;

        [DataMapping("指令4變數4")]
        public int 指令4變數4;

        [DataMapping("指令4變數5")]
        public int 指令4變數5;

        [DataMapping("指令4變數6")]
        public int 指令4變數6;

    }
}
