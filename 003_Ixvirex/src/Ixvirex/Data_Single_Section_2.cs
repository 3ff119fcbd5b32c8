/*
 * Holds one stage-section row keyed by DataMapping attributes and serves as its own
 * ISingle_Section_2_Local view. OnLoaded must run before 限制使用技能 is read. It parses the
 * comma-separated raw skill column into that list, normalizes 限制血量上限 and replaces negative spawn
 * limits. The interface members build localized text each time they are read.
 */
using System;
using System.Collections.Generic;
namespace Ixvirex
{
	[Serializable]
	public class Data_Single_Section_2 : DataUnit, ISingle_Section_2_Local
	{
        [DataMapping("誰的關卡")] public string 誰的關卡;
        [DataMapping("關卡章")] public int 關卡章;
        [DataMapping("關卡節")] public int 關卡節;
        [DataMapping("小節名稱")] public string 小節名稱;
        [DataMapping("小節插圖")] public string 小節插圖;
        [DataMapping("關卡解鎖前置關卡")] public string 關卡解鎖前置關卡;
        [DataMapping("關卡解鎖額外條件")] public string 關卡解鎖額外條件;
        [DataMapping("關卡解鎖額外條件值")] public string 關卡解鎖額外條件值;
        [DataMapping("挑戰次數上限")] public int 挑戰次數上限;
        [DataMapping("消耗能量")] public int 消耗能量;
        [DataMapping("消耗掃蕩券")] public int 消耗掃蕩券;
        [DataMapping("建議戰力")] public int 建議戰力;
        [DataMapping("建議火力")] public int 建議火力;
        [DataMapping("星1條件")] public string 星1條件;
        [DataMapping("星1值")] public string 星1值;
        [DataMapping("星2條件")] public string 星2條件;
        [DataMapping("星2值")] public string 星2值;
        [DataMapping("星3條件")] public string 星3條件;
        [DataMapping("星3值")] public string 星3值;
        [DataMapping("獎勵經驗")] public int 獎勵經驗;
        [DataMapping("獎勵戰幣")] public int 獎勵戰幣;
        [DataMapping("隨機掉落1")] public string 隨機掉落1;
        [DataMapping("隨機掉落1數量")] public int 隨機掉落1數量;
        [DataMapping("隨機掉落2")] public string 隨機掉落2;
        [DataMapping("隨機掉落2數量")] public int 隨機掉落2數量;
        [DataMapping("隨機掉落3")] public string 隨機掉落3;
        [DataMapping("隨機掉落3數量")] public int 隨機掉落3數量;
        [DataMapping("隨機掉落4")] public string 隨機掉落4;
        [DataMapping("隨機掉落4數量")] public int 隨機掉落4數量;
        [DataMapping("關卡地圖")] public string 關卡地圖;
        [DataMapping("關卡模式")] public string 關卡模式;
        /// <summary>
        /// Obsolete, with a message pointing to 產敵群組 and 隊友群組, yet still mapped so the column keeps
        /// loading.
        /// </summary>
        [DataMapping("群組"),Obsolete("改用\"產敵群組\"和\"隊友群組\"")] public int 群組;
        [DataMapping("劇情")] public string 劇情;
        [DataMapping("限制血量上限")] public float 限制血量上限;
        [DataMapping("限制使用技能")] public string 限制使用技能RawData;
        [DataMapping("產敵群組")] public int 產敵群組;
        [DataMapping("產敵限量")] public int 產敵限量;
        [DataMapping("隊友群組")] public int 隊友群組;
        [DataMapping("隊友限量")] public int 隊友限量;
        
        public List<int> 限制使用技能 { get; private set; }
        
        /// <summary>
        /// Returns this object typed as the interface. That reference reaches the explicitly
        /// implemented Who and Scetion members without a cast.
        /// </summary>
        public ISingle_Section_2_Local ILocal { get{return this; } }
       
        /// <summary>
        /// Who and Scetion call Localization on every read; nothing is cached.
        /// </summary>
        string ISingle_Section_2_Local.Who { get{ return Localization.GetFormat("誰的關卡/{0}",誰的關卡); } }
        
        string ISingle_Section_2_Local.Scetion { get { return Localization.Utility.GetSectionName(this); } }
        
        public override void OnLoaded()
        {
            限制使用技能 = GetLockedSkills();
            限制血量上限 = Tools.ConvertFloatException(限制血量上限, 1f);
            // Any negative limit is replaced: e.g. -1 becomes 4 here and 3 for 隊友限量 below, while 0
            // stays 0.
            產敵限量 = 產敵限量 < 0 ? 4 : 產敵限量;
            隊友限量 = 隊友限量 < 0 ? 3 : 隊友限量;
        }
        
	    private List<int> GetLockedSkills()
	    {
	        List<int> tempSkills = new List<int>();
	        // Entries failing int.TryParse are dropped, and spaces around numbers are accepted, so
	        // "12, x, 7" yields [12, 7]; an empty column yields an empty list, not null.
	        if (限制使用技能RawData != string.Empty)
	        {
	            string[] tSkills = 限制使用技能RawData.Split(',');
	            for (int i = 0; i < tSkills.Length; i++)
	            {
	                int tInt;
	                if(int.TryParse(tSkills[i], out tInt)) tempSkills.Add(tInt);
	            }
	        }
	        return tempSkills;
	    }

	}
}
