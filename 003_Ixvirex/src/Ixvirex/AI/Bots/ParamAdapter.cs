/*
 * Copies AI, character, skill and weapon table data into named shared variables of the m_Target
 * behavior tree, so the tree's tasks can read them. Init is the entry point: it stores both
 * tables, fixes the smartness timings, then writes the basic, character and weapon values.
 * SetWeapon and SetCharacterSkill read fields that Init assigns first, such as mTableCharacter and
 * mIsHorror. It also swaps the m_Skill tree's external behavior to one picked by character id.
 * HasSkill answers later queries from the skill list that Init stored.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex.AI.Bots
{
    public class ParamAdapter : MonoBehaviour
    {
        #region Const Strings
        /// <summary>
        /// Each string must equal a variable name defined in the m_Target tree, because SetValue
        /// looks variables up by this exact text.
        /// </summary>
        private const string RID = "RID";
        private const string MyTeam = "MyTeam";
        private const string PathFinding = "PathFinding";
        private const string MotionControl = "MotionControl";
        private const string TimeRevertHelper = "TimeRevertHelper";
        private const string RemainBullet = "RemainBullet";
        private const string CurrentHP = "CurrentHP";
        private const string CurrentSP = "CurrentSP";
        private const string 休息時間 = "休息時間";
        private const string 搜索反應時間 = "搜索反應時間";
        private const string 首次攻擊停頓時間 = "首次攻擊停頓時間"; 
        private const string 武器 = "武器";
        private const string 技能機率1 = "技能機率1";
        private const string 技能機率2 = "技能機率2";
        private const string 技能機率3 = "技能機率3";
        private const string 翻滾率 = "翻滾率";
        private const string 最大HP值 = "最大HP值";
        private const string 最大SP值 = "最大SP值";
        private const string 翻滾速度 = "翻滾速度";
        private const string 技能編號1 = "技能編號1";
        private const string 技能編號2 = "技能編號2";
        private const string 技能編號3 = "技能編號3";
        private const string 技能冷卻1 = "技能冷卻1";
        private const string 技能冷卻2 = "技能冷卻2";
        private const string 技能冷卻3 = "技能冷卻3";
        private const string 技能延遲1 = "技能延遲1";
        private const string 技能延遲2 = "技能延遲2";
        private const string 技能延遲3 = "技能延遲3";
        private const string 技能距離1 = "技能距離1";
        private const string 技能距離2 = "技能距離2";
        private const string 技能距離3 = "技能距離3";
        private const string 攻擊力 = "攻擊力";
        private const string 射速 = "射速";
        private const string 預熱時間 = "預熱時間";
        private const string 裝填速度 = "裝填速度";
        private const string 彈匣容量 = "彈匣容量";
        private const string 機動性 = "機動性";
        private const string 射程 = "射程";
        private const string 爆炸範圍 = "爆炸範圍";
        private const string 蓄氣時間 = "蓄氣時間";
        private const string 精準度 = "精準度";
        private const string 掩體射擊 = "掩體射擊";
        private const string 遠程武器 = "遠程武器";
        // Charge Damage 
        private const string 蓄氣攻擊 = "蓄氣攻擊";
        #endregion

        #region 參數設定
        private const float IDLE_MIN = 0.2f;
        private const float IDLE_MAX = 1.2f;
        private const float SCAN_RATE_MIN = 0.5f;
        private const float SCAN_RATE_MAX = 1.0f;
        private const float ATTACKING_IDLE_MIN = 0.1f;
        private const float ATTACKING_IDLE_MAX = 1.5f;
        #endregion

        /// <summary>
        /// m_Target receives every SetValue call; m_Skill only has its ExternalBehavior replaced;
        /// m_SkillMapping is indexed by the numeric character id.
        /// </summary>
        [SerializeField]
        private BehaviorTree m_Target;
        [SerializeField]
        private BehaviorTree m_Skill;
        [SerializeField]
        private ExternalBehaviorTree[] m_SkillMapping = new ExternalBehaviorTree[0];

        public BehaviorTree BehaviorSource
        {
            get { return m_Target; }
        }

        private Data_Character_AI mTableAI;
        private Data_Character mTableCharacter;
        private List<Data_CharacterSkill> mSkillTableList = new List<Data_CharacterSkill>();
        private bool mIsHorror;

        // 初始化屬性
        public void Init(Data_Character_AI _table, int _playerID, int _team,  BotPathFinding _path, MotionAdapter _motion, TimeRevertHelper _timeRevertHelper, 
            int _characterLevel, int _weaponLevel)
        {
            mTableAI = _table;
            // The character row is looked up by the AI row's 角色 key and kept for the HP, SP, skill
            // and mobility values below.
            mTableCharacter = Data.Character[_table.角色];

            // 一定是 Smart
            SetSmart(1);

            // A positive caller level overrides the table: 0 or less falls back to 武器等級, so
            // _weaponLevel 3 gives 3 and _weaponLevel 0 gives the table value.
            int equipLv = _weaponLevel > 0 ? _weaponLevel : _table.武器等級;

            // 基礎設定
            SetValue<int>(RID, _playerID);
            SetValue<int>(MyTeam, _team);
            SetValue<BotPathFinding>(PathFinding, _path);
            SetValue<MotionAdapter>(MotionControl, _motion);
            SetValue<TimeRevertHelper>(TimeRevertHelper, _timeRevertHelper);
            SetValue<string>(武器, _table.武器);
            SetValue<int>(技能機率1, _table.技能1發招率);
            SetValue<int>(技能機率2, _table.技能2發招率);
            SetValue<int>(技能機率3, _table.技能3發招率);
            SetValue<int>(翻滾率, _table.翻滾率);
            SetSkillBehavior(_table.角色);
            // BossA，為了明顯的收穫感設定的吃血規則
            mIsHorror = (_table.角色 == "4") ? true : false;

            // 設定角色面板
            float currentHP = SinglePlayTableTools.GetFloat(mTableAI.等級, mTableCharacter.角色等級上限, mTableCharacter.HP值, mTableCharacter.HP值上限);
            // Max HP is scaled by GetFloat from the AI level against the character's level cap
            // between the base and cap HP values, and the bot starts at full HP and full SP.
            SetValue<float>(最大HP值, currentHP);
            SetValue<float>(最大SP值, mTableCharacter.SP值);
            SetValue<float>(翻滾速度, mTableCharacter.翻滾速度);
            SetValue<float>(CurrentHP, currentHP);
            SetValue<float>(CurrentSP, mTableCharacter.SP值);
            // Skill ids come from the character row while their levels come from the AI row.
            SetCharacterSkill(mTableCharacter.名稱, mTableCharacter.技能編號1, mTableCharacter.技能編號2, mTableCharacter.技能編號3, _table.技能1等級, _table.技能2等級, _table.技能3等級);
            // SetWeapon reads mIsHorror, so the character "4" check above must run before it; when
            // true, the fire interval written is 0.
            SetWeapon(_table.武器, equipLv);

            DebugHelper.LogFormat("設定Bot {0}, 角色等級:{1}, 武器等級:{2}, 技能等級:{3}, {4}, {5}", _playerID,  _table.等級, _table.武器等級, _table.技能1等級, _table.技能2等級, _table.技能3等級);
        }

        /// <summary>
        /// 設定聰明度
        /// </summary>
        /// <param name="_rate">聰明度，1 為最高 0 為最低</param>
        public void SetSmart(float _rate)
        {
            // Rate 1 gives idle 1.2−1 = 0.2, scan 1−0.5 = 0.5 and attacking idle 1.5−1.4 = 0.1;
            // rate 0 gives 1.2, 1.0 and 1.5. The rate is not clamped, so rate 2 would give idle
            // −0.8.
            float idle = IDLE_MAX - 1f * _rate;
            float scan = 1f - 0.5f * _rate;
            float attackingIdle = ATTACKING_IDLE_MAX - 1.4f * _rate;
            SetValue<float>(休息時間, idle);
            SetValue<float>(搜索反應時間, scan);
            SetValue<float>(首次攻擊停頓時間, attackingIdle);
        }

        private void SetSkillBehavior(string _id)
        {
            // An id inside the mapping picks its own entry, any larger id uses entry 0, and a null
            // entry also falls back to entry 0; with three entries, character "4" gets
            // m_SkillMapping[0]. Entry 0 is always reachable here, so the array needs at least one
            // element.
            int id = Tools.ToInt32(_id);
            int length = m_SkillMapping.Length;
            ExternalBehavior result = (length > 0 && id < length) ? m_SkillMapping[id] : m_SkillMapping[0];
            m_Skill.ExternalBehavior = (result == null) ? m_SkillMapping[0] : result;
        }

        private void SetCharacterSkill(string _character, string _id1, string _id2, string _id3, int _lv1, int _lv2, int _lv3)
        {
            // The lookup must return at least three rows, since slots 0 to 2 are read without
            // checks.
            Data_CharacterSkill[] skillTable = SinglePlayTableTools.GetSkillTables(_character, _id1, _id2, _id3, _lv1, _lv2, _lv3);
            Data_CharacterSkill skill1 = skillTable[0];
            Data_CharacterSkill skill2 = skillTable[1];
            Data_CharacterSkill skill3 = skillTable[2];

            mSkillTableList = new List<Data_CharacterSkill>() { skill1, skill2, skill3 };

            SetValue<string>(技能編號1, skill1.Id);
            SetValue<string>(技能編號2, skill2.Id);
            SetValue<string>(技能編號3, skill3.Id);
            // Table times are in milliseconds and the tree expects seconds, so a CD of 1500
            // becomes 1.5.
            SetValue<float>(技能冷卻1, skill1.CD時間 * 0.001f);
            SetValue<float>(技能冷卻2, skill2.CD時間 * 0.001f);
            SetValue<float>(技能冷卻3, skill3.CD時間 * 0.001f);
            SetValue<float>(技能延遲1, skill1.延遲n秒出招 * 0.001f);
            SetValue<float>(技能延遲2, skill2.延遲n秒出招 * 0.001f);
            SetValue<float>(技能延遲3, skill3.延遲n秒出招 * 0.001f);
            SetValue<float>(技能距離1, skill1.影響長度);
            SetValue<float>(技能距離2, skill2.影響長度);
            SetValue<float>(技能距離3, skill3.影響長度);
        }

        private void SetWeapon(string _weaponID, int _level)
        {
            // The weapon id must exist in Data.Item and carry an IWeapon, since every value below
            // reads from it.
            IItem_Weapon weapon = Data.Item[_weaponID].IWeapon;

            SetValue<float>(攻擊力, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.Damage, weapon.DamageMax));
            if (mIsHorror)
            {
                // Interpolating between 0 and 0 yields a fire interval of 0 whatever the level.
                SetValue<float>(射速, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, 0f, 0f));
            }
            else
            {
                SetValue<float>(射速, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.Interval * 0.001f, weapon.IntervalMax * 0.001f));
            }
            SetValue<float>(射程, weapon.Distance);
            // Magazine size and RemainBullet below use the same formula, so the bot starts with a
            // full magazine.
            SetValue<int>(彈匣容量, SinglePlayTableTools.GetInt(_level, weapon.LevelMax, weapon.Bullet, weapon.BulletMax));
            SetValue<float>(裝填速度, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.Reload * 0.001f, weapon.ReloadMax * 0.001f));
            SetValue<float>(預熱時間, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.Warmup * 0.001f, weapon.WarmupMax * 0.001f));
            SetValue<float>(精準度, weapon.Precision);
            // Mobility adds the character's base speed to the weapon's level-scaled movement
            // value.
            SetValue<float>(機動性, mTableCharacter.普通速度 + SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.Movement, weapon.MovementMax));
            SetValue<float>(爆炸範圍, SinglePlayTableTools.GetFloat(_level, weapon.LevelMax, weapon.ExplosionRange, weapon.ExplosionRangeMax));
            SetValue<int>(RemainBullet, SinglePlayTableTools.GetInt(_level, weapon.LevelMax, weapon.Bullet, weapon.BulletMax));
            SetValue<bool>(掩體射擊, SinglePlayTableTools.HasOffensiveCoverSystem(weapon.Genre));
            SetValue<bool>(遠程武器, SinglePlayTableTools.IsRangedWeapon(weapon.Genre));
        }

        /// <summary>
        /// Scans every stored skill without stopping early and returns true if any skill name
        /// matches; before Init the list is empty, so the result is false.
        /// </summary>
        public bool HasSkill(string _skillName)
        {
            bool result = false;
            for (int i = 0; i < mSkillTableList.Count; ++i)
            {
                result = (mSkillTableList[i].技能名稱 == _skillName) ? true : result;
            }
            return result;
        }

        private void SetValue<T>(string _name, T _value)
        {
            // The variable is fetched by name on each call, then assigned through the shared
            // variable's SetValue.
            SharedVariable variable = m_Target.GetVariable(_name);
            variable.SetValue(_value);
        }
    }
}
