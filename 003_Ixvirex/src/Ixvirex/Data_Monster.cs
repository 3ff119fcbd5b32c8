/*
 * Holds one monster row as public fields keyed by DataMapping attributes: asset and sound names,
 * combat stats, behaviour tuning and four numbered skill groups. Its OnLoaded override is empty,
 * so no column is normalized or derived after loading.
 */
using System;
using UnityEngine;

namespace Ixvirex
{
	[Serializable]
	public class Data_Monster : DataUnit
    {
        [DataMapping("_名稱")] public string _名稱;
        [DataMapping("連結物件")] public string 連結物件;
        [DataMapping("模型3D外觀")] public string 模型3D外觀;
        [DataMapping("武器外觀")] public string 武器外觀;
        [DataMapping("武器材質")] public string 武器材質;
        [DataMapping("類型")] public string 類型;
        [DataMapping("重生音效")] public string 重生音效;
        [DataMapping("死亡音效")] public string 死亡音效;
        [DataMapping("屬性")] public string 屬性;
        [DataMapping("屬性傷害減免")] public string 屬性傷害減免;
        [DataMapping("血量")] public int 血量;
        [DataMapping("防禦")] public int 防禦;
        /// <summary>
        /// 傷害減免 is a float while 防禦 is an int, so only this one of the two can carry fractional
        /// table values.
        /// </summary>
        [DataMapping("傷害減免")] public float 傷害減免;
        [DataMapping("移動速度上限")] public int 移動速度上限;
        [DataMapping("移動速度下限")] public int 移動速度下限;
        [DataMapping("是否會躲掩體")] public bool 是否會躲掩體;
        [DataMapping("偵察範圍")] public int 偵察範圍;
        [DataMapping("進攻延遲")] public int 進攻延遲;
        [DataMapping("推進機率")] public float 推進機率;
        [DataMapping("推進距離")] public int 推進距離;
        /// <summary>
        /// Each of the four groups pairs a 觸發血量 int, a skill id string, a per-activation count and
        /// a float 機率; the groups share one layout and differ only by their digit.
        /// </summary>
        [DataMapping("觸發血量1")] public int 觸發血量1;
        [DataMapping("技能1編號")] public string 技能1編號;
        [DataMapping("技能1單次發動次數")] public int 技能1單次發動次數;
        [DataMapping("機率1")] public float 機率1;
        [DataMapping("觸發血量2")] public int 觸發血量2;
        [DataMapping("技能2編號")] public string 技能2編號;
        [DataMapping("技能2單次發動次數")] public int 技能2單次發動次數;
        [DataMapping("機率2")] public float 機率2;
        [DataMapping("觸發血量3")] public int 觸發血量3;
        [DataMapping("技能3編號")] public string 技能3編號;
        [DataMapping("技能3單次發動次數")] public int 技能3單次發動次數;
        [DataMapping("機率3")] public float 機率3;
        [DataMapping("觸發血量4")] public int 觸發血量4;
        [DataMapping("技能4編號")] public string 技能4編號;
        [DataMapping("技能4單次發動次數")] public int 技能4單次發動次數;
        [DataMapping("機率4")] public float 機率4;
        [DataMapping("備註")] public string 備註;

        public override void OnLoaded() { }
	}
}
