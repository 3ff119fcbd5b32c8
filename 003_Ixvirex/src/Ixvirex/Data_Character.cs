/*
 * Character table row. It holds display, model and weapon references, a level cap, HP/SP/GP pools
 * and recovery rates, movement speeds, headshot heights and capsule collider sizes. It also holds
 * five skill IDs and five damage-reduction groups. Two helpers decide availability: IsVersionValid
 * gates the character on the running app version, and IsTrialRole flags trial characters by their
 * name.
 */
using System;
using System.Linq;
using Ixvirex;

namespace Ixvirex
{
    [Serializable]
    public class Data_Character : DataUnit
    {
        [DataMapping("名稱")]
        public string 名稱;

        [DataMapping("武器")]
        public string 武器;

        /// <summary>
        /// 是否開放 is an int flag rather than a bool, so the table's numeric value passes through
        /// unchanged.
        /// </summary>
        [DataMapping("是否開放")]
        public int 是否開放;

        [DataMapping("版號判斷")]
        public string 版號判斷;

        [DataMapping("預設武器編號")]
        public string 預設武器編號;

        [DataMapping("ICON圖號")]
        public string ICON圖號;

        [DataMapping("模型圖號")]
        public string 模型圖號;

        [DataMapping("升級群組")]
        public string 升級群組;

        [DataMapping("角色等級上限")]
        public int 角色等級上限;

        [DataMapping("HP值")]
        public float HP值;

        [DataMapping("HP值上限")]
        public float HP值上限;

        [DataMapping("SP值")]
        public float SP值;

        [DataMapping("閃躲消耗SP")]
        public float 閃躲消耗SP;

        [DataMapping("不動時恢復SP量")]
        public float 不動時恢復SP量;

        [DataMapping("移動時恢復SP量")]
        public float 移動時恢復SP量;

        [DataMapping("靠掩體時恢復SP量")]
        public float 靠掩體時恢復SP量;

        [DataMapping("GP值")]
        public float GP值;

        [DataMapping("GP值上限")]
        public float GP值上限;

        [DataMapping("GP恢復量")]
        public float GP恢復量;

        /// <summary>
        /// These are five skill ID strings, and nothing here checks that they exist in the skill
        /// table.
        /// </summary>
        [DataMapping("技能編號1")]
        public string 技能編號1;

        [DataMapping("技能編號2")]
        public string 技能編號2;

        [DataMapping("技能編號3")]
        public string 技能編號3;

        [DataMapping("技能編號4")]
        public string 技能編號4;

        [DataMapping("技能編號5")]
        public string 技能編號5;

        [DataMapping("靠掩體彈道")]
        public int 靠掩體彈道;

        [DataMapping("普通速度")]
        public float 普通速度;

        [DataMapping("翻滾速度")]
        public float 翻滾速度;

        [DataMapping("蹲下速度")]
        public float 蹲下速度;

        [DataMapping("站立爆頭點位置")]
        public float 站立爆頭點位置;

        [DataMapping("蹲下爆頭點位置")]
        public float 蹲下爆頭點位置;

        /// <summary>
        /// These are five reduction groups of attribute, chance, ratio and category, all raw
        /// strings, so callers must parse chance and ratio themselves.
        /// </summary>
        [DataMapping("屬性1")]
        public string 屬性1;

        [DataMapping("減免機率1")]
        public string 減免機率1;

        [DataMapping("減免比例1")]
        public string 減免比例1;

        [DataMapping("減免類別1")]
        public string 減免類別1;

        [DataMapping("屬性2")]
        public string 屬性2;

        [DataMapping("減免機率2")]
        public string 減免機率2;

        [DataMapping("減免比例2")]
        public string 減免比例2;

        [DataMapping("減免類別2")]
        public string 減免類別2;

        [DataMapping("屬性3")]
        public string 屬性3;

        [DataMapping("減免機率3")]
        public string 減免機率3;

        [DataMapping("減免比例3")]
        public string 減免比例3;

        [DataMapping("減免類別3")]
        public string 減免類別3;

        [DataMapping("屬性4")]
        public string 屬性4;

        [DataMapping("減免機率4")]
        public string 減免機率4;

        [DataMapping("減免比例4")]
        public string 減免比例4;

        [DataMapping("減免類別4")]
        public string 減免類別4;

        [DataMapping("屬性5")]
        public string 屬性5;

        [DataMapping("減免機率5")]
        public string 減免機率5;

        [DataMapping("減免比例5")]
        public string 減免比例5;

        [DataMapping("減免類別5")]
        public string 減免類別5;

        [DataMapping("TIP說明")]
        public string TIP說明;

        [DataMapping("站立時膠囊高度")]
        public float 站立時膠囊高度;

        [DataMapping("蹲下時膠囊高度")]
        public float 蹲下時膠囊高度;

        [DataMapping("受力遞減係數")]
        public float 受力遞減係數;

        [DataMapping("膠囊半徑")]
        public float 膠囊半徑;

        /// <summary>
        /// Like 是否開放, this is an int flag rather than a bool.
        /// </summary>
        [DataMapping("模型隨瞄準點旋轉")]
        public int 模型隨瞄準點旋轉;

        /// <summary>
        /// 排序 is an int sort key, and no ordering is applied in this class.
        /// </summary>
        [DataMapping("排序")]
        public int 排序;

        /// <summary>
        /// Version strings are compared part by part, e.g. "1.10" is newer than "1.9"; an empty
        /// value or "0" always passes.
        /// </summary>
        public bool IsVersionValid()
        {
            // An unset or "0" version string means no gate, and in that case the app version is
            // never read.
            if (string.IsNullOrEmpty(版號判斷) || 版號判斷.Equals("0"))
            {
                return true;
            }
            else
            {
                // The result comes straight from Utility.CompareVersion, called with the running
                // app version first and this row's 版號判斷 second.
                return Utility.CompareVersion(Platform.getAppVersion(), 版號判斷);
            }
        }

        public bool IsTrialRole()
        {
            // This is an ordinal, case-sensitive substring test: "hero_free" matches but "Free"
            // does not, and a null 名稱 throws.
            return 名稱.Contains("free");
        }
    }
}
