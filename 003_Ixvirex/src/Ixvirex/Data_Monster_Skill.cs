/*
 * Holds one monster-skill row as public fields keyed by DataMapping attributes, covering effect
 * and sound names, timing, bullet, explosion, damage-range and summon columns; it adds no OnLoaded
 * override.
 */
using System;
using UnityEngine;


namespace Ixvirex
{
	[Serializable]
	public class Data_Monster_Skill : DataUnit
	{
        [DataMapping("_怪物")] public string _怪物;
        [DataMapping("_難度")] public string _難度;
        [DataMapping("攻擊類型")] public string 攻擊類型;
        [DataMapping("攻擊距離")] public int 攻擊距離;
        [DataMapping("發動特效")] public string 發動特效;
        [DataMapping("實彈特效")] public string 實彈特效;
        [DataMapping("使用音效")] public string 使用音效;
        [DataMapping("擊中特效")] public string 擊中特效;
        [DataMapping("爆炸特效")] public string 爆炸特效;
        [DataMapping("Nbuff編號")] public string Nbuff編號;
        [DataMapping("自身buff")] public string 自身buff;
        [DataMapping("效果時間")] public int 效果時間;
        [DataMapping("冷卻時間")] public int 冷卻時間;
        [DataMapping("預熱時間")] public int 預熱時間;
        [DataMapping("填彈時間")] public int 填彈時間;
        [DataMapping("子彈顆數")] public int 子彈顆數;
        /// <summary>
        /// The attribute key 子彈射速 differs from the field name 子彈速度, so a search by either name
        /// alone misses the other.
        /// </summary>
        [DataMapping("子彈射速")] public int 子彈速度;
        [DataMapping("攻擊頻率時間")] public int 攻擊頻率時間;
        [DataMapping("爆炸範圍")] public int 爆炸範圍;
        [DataMapping("爆炸延遲")] public int 爆炸延遲;
        [DataMapping("傷害值上限")] public int 傷害值上限;
        [DataMapping("傷害值下限")] public int 傷害值下限;
        [DataMapping("召喚怪物ID")] public string 召喚怪物ID;
        [DataMapping("召喚數量")] public int 召喚數量;
    }
}
