/*
 * Copies one monster's runtime data into named shared variables of a Behavior Designer tree so
 * that the tree's tasks can read them. Init is called once with the bot data, path-finding and
 * motion components, and it writes identity, team, HP, mobility and weapon values. SetHP is then
 * called whenever HP changes. Every write goes through SetValue, which looks up the variable by
 * its string name on m_Target.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using Ixvirex.AI.Bots;

namespace Ixvirex.AI.Monsters
{
    public class MonsterParamAdapter : MonoBehaviour
    {
        private const string RID = "RID";
        private const string MY_TEAM = "MyTeam";
        private const string PATH_FINDING = "PathFinding";
        private const string MotionControl = "MotionControl";

        private const string CURRENT_HP = "CurrentHP";

        //遠程武器
        private const string RemainBullet = "RemainBullet";
       
        private const string 最大HP值 = "最大HP值";

        private const string 偵察範圍 = "偵察範圍";

        private const string 是否會躲掩體 = "是否會躲掩體";

        private const string 遠程武器 = "遠程武器";

        private const string 子彈顆數 = "子彈顆數";

        private const string 攻擊頻率時間 = "攻擊頻率時間";
        
        private const string 填彈時間 = "填彈時間";
        
        private const string 預熱時間 = "預熱時間";

        private const string 攻擊距離 = "攻擊距離";

        private const string 機動性 = "機動性";

        /// <summary>
        /// The tree whose shared variables receive the values; each constant name above must match
        /// a variable defined on this tree.
        /// </summary>
        [SerializeField]
        private BehaviorTree m_Target;
        
        public BehaviorTree BehaviorSource { get { return m_Target; } }

        public void Init(IBotData _data, BotPathFinding _path, MotionAdapter _motion)
        {
            // _data must be a MonsterAIData, because with any other type the cast yields null and
            // the next line throws.
            MonsterAIData data = _data as MonsterAIData;
            SetValue(RID, data.RID);
            SetValue(MY_TEAM, data.Team);
            SetValue(PATH_FINDING, _path);
            SetValue(MotionControl, _motion);
            SetValue(最大HP值, data.MaxHP);
            SetValue(CURRENT_HP, data.HP);
            SetValue(機動性, data.MonsterTable.移動速度上限);
            SetWeapon(data.SkillTable);
        }

        public void SetHP(float _hp)
        {
            SetValue(CURRENT_HP, _hp);
        }

        private void SetWeapon(Data_Monster_Skill _table)
        {
            SetValue(遠程武器, SinglePlayTableTools.IsRangedWeapon(_table.攻擊類型));
            // Both the remaining count and the capacity start at the table's 子彈顆數, so the tree
            // begins with a full load.
            SetValue(RemainBullet, _table.子彈顆數);
            SetValue(子彈顆數, _table.子彈顆數);
            SetValue(攻擊距離, _table.攻擊距離);
            // Table values are scaled by 0.001, so a stored 1500 becomes 1.5.
            SetValue(攻擊頻率時間, _table.攻擊頻率時間 * 0.001f);
            SetValue(填彈時間, _table.填彈時間 * 0.001f);
        }

        private void SetValue<T>(string _name,T _value)
        {
            SharedVariable variable = m_Target.GetVariable(_name);
            variable.SetValue(_value);
        }
    }
}
