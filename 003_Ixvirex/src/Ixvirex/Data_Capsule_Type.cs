/*
 * Capsule-machine table row holding machine grouping and identity, VIP level, currency and cost
 * per draw, a free-draw count with its cooldown, and an active window.
 */
using System;
using Ixvirex;
// 扭蛋種類表

namespace Ixvirex
{
    [Serializable]
    public class Data_Capsule_Type : DataUnit
    {
        [DataMapping("ICON圖號")]
        public string Icon;

        [DataMapping("機台群組")]
        public string MachineGroup;

        [DataMapping("機台名稱")]
        public string MachineName;

        [DataMapping("機台編號")]
        public int MachineID;

        [DataMapping("VIP等級")]
        public int VIPLevel;

        [DataMapping("種類")]
        public string MachineType;

        [DataMapping("消費幣值")]
        public string Currency;

        [DataMapping("消費量")]
        public int Cost;

        [DataMapping("免費次數")]
        public int FreeDraw;

        [DataMapping("免費次數冷卻時間")]
        public int FreeDrawCD;

        /// <summary>
        /// Start and end times are kept as raw strings, with no date parsing or range check here.
        /// </summary>
        [DataMapping("開始時間")]
        public string StartDate;

        [DataMapping("結束時間")]
        public string EndDate;
    }
}
