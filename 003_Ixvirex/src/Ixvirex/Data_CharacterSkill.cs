/*
 * Character-skill table row. It holds identity and level, timing values, damage and life-steal
 * bonuses, geometry for projectiles, areas and summons, buff assignments, and effect and sound
 * references. It is pure data: every value arrives from the mapped columns, and nothing is
 * validated or derived here.
 */
using System;

namespace Ixvirex
{
    [Serializable]
    public class Data_CharacterSkill : DataUnit
    {
        [DataMapping("ICON圖號")]
        public string ICON圖號;

        [DataMapping("技能群組")]
        public int 技能群組;

        [DataMapping("技能名稱")]
        public string 技能名稱;

        [DataMapping("等級")]
        public int 等級;

        /// <summary>
        /// CD時間, 延遲n秒出招, 效果時間 and 作用間隔 are ints, while the buff table stores its 作用間隔 as a float,
        /// so convert deliberately when combining them.
        /// </summary>
        [DataMapping("CD時間")]
        public int CD時間;

        [DataMapping("延遲n秒出招")]
        public int 延遲n秒出招;

        [DataMapping("效果時間")]
        public int 效果時間;

        [DataMapping("作用間隔")]
        public int 作用間隔;

        [DataMapping("傷害加成")]
        public float 傷害加成;

        [DataMapping("攻擊吸血加成")]
        public float 攻擊吸血加成;

        [DataMapping("實彈半徑")]
        public float 實彈半徑;

        [DataMapping("偵測半徑")]
        public float 偵測半徑;

        [DataMapping("初始角度")]
        public float 初始角度;

        [DataMapping("影響半徑")]
        public float 影響半徑;

        [DataMapping("影響長度")]
        public float 影響長度;

        [DataMapping("數量上限")]
        public int 數量上限;

        [DataMapping("目標上限")]
        public int 目標上限;

        [DataMapping("移動速度")]
        public float 移動速度;

        [DataMapping("轉速")]
        public float 轉速;

        [DataMapping("招喚物HP")]
        public int 招喚物HP;

        /// <summary>
        /// Six buff slots follow, each a buff ID string paired with an int duration: self, enemy
        /// and teammate, then the same three for a selected target.
        /// </summary>
        [DataMapping("自身buff")]
        public string 自身buff;

        [DataMapping("自身buff時間")]
        public int 自身buff時間;

        [DataMapping("敵人buff")]
        public string 敵人buff;

        [DataMapping("敵人buff時間")]
        public int 敵人buff時間;

        [DataMapping("隊友buff")]
        public string 隊友buff;

        [DataMapping("隊友buff時間")]
        public int 隊友buff時間;

        [DataMapping("選定自己buff")]
        public string 選定自己buff;

        [DataMapping("選定自己buff時間")]
        public int 選定自己buff時間;

        [DataMapping("選定敵人buff")]
        public string 選定敵人buff;

        [DataMapping("選定敵人buff時間")]
        public int 選定敵人buff時間;

        [DataMapping("選定隊友buff")]
        public string 選定隊友buff;

        [DataMapping("選定隊友buff時間")]
        public int 選定隊友buff時間;

        [DataMapping("判斷buff")]
        public string 判斷buff;

        [DataMapping("隨buff人數傷害加成")]
        public float 隨buff人數傷害加成;

        [DataMapping("隨Skin更換效果")]
        public bool 隨Skin更換效果;

        [DataMapping("是否隨武器傷害遞減")]
        public bool 是否隨武器傷害遞減;

        [DataMapping("冷卻減免")]
        public int 冷卻減免;
    
        [DataMapping("擊中給力")]
        public float 擊中給力;

        [DataMapping("技能作用飛行時間")]
        public int 技能作用飛行時間;

        [DataMapping("施放者死亡傷害加成")]
        public float 施放者死亡傷害加成;

        /// <summary>
        /// Width, height and depth are given for two summons, while 招喚物HP above is a single value
        /// with no per-summon counterpart.
        /// </summary>
        [DataMapping("召喚物1寬度")]
        public float 召喚物1寬度;

        [DataMapping("召喚物1高度")]
        public float 召喚物1高度;

        [DataMapping("召喚物1深度")]
        public float 召喚物1深度;

        [DataMapping("召喚物2寬度")]
        public float 召喚物2寬度;

        [DataMapping("召喚物2高度")]
        public float 召喚物2高度;

        [DataMapping("召喚物2深度")]
        public float 召喚物2深度;

        /// <summary>
        /// The effect, sound and description fields are raw strings with no existence check here.
        /// </summary>
        [DataMapping("使用效果")]
        public string 使用效果;

        [DataMapping("擊中效果")]
        public string 擊中效果;

        [DataMapping("特殊效果")]
        public string 特殊效果;

        [DataMapping("施放音效")]
        public string 施放音效;

        [DataMapping("開火音效")]
        public string 開火音效;

        [DataMapping("擊中音效")]
        public string 擊中音效;

        [DataMapping("技能說明")]
        public string 技能說明;
    }
}
