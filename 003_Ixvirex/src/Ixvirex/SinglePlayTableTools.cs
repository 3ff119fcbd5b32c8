/*
 * Static helpers over the loaded data tables. Two filters copy the AI entries of one group, then
 * drop entries whose character or monster row is missing or whose character version is not valid.
 * GetSkillTables resolves three skill ids at given levels and orders the results by a fixed
 * per-character list of skill groups. The rest are genre predicates and linear level-scaling
 * formulas, where level 1 maps to the minimum and the max level maps to the maximum.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex
{
    public class SinglePlayTableTools
    {
        /// <summary>
        /// Each array lists one character's three skill group ids; the array order sets the slot
        /// order that GetSkillTables returns.
        /// </summary>
        private static readonly int[] ACE_SKILLS = new int[] { 1, 2, 3 };
        private static readonly int[] DUC_SKILLS = new int[] { 4, 5, 6 };
        private static readonly int[] NOISE_SKILLS = new int[] { 16, 9, 8 };
        private static readonly int[] HORROR_SKILLS = new int[] { 53, 29, 54 };
        private static readonly int[] MUSASHI_SKILLS = new int[] { 13, 15, 17 };
        private static readonly int[] FOX_SKILLS = new int[] { 21, 23, 22 };
        private static readonly int[] SMOKE_SKILLS = new int[] { 19, 27, 28 };
        private static readonly int[] FURY_SKILLS = new int[] { 24, 30, 26 };
        private static readonly int[] JOKER_SKILLS = new int[] { 33, 32, 31 };
        private static readonly int[] BEAUTY_SKILLS = new int[] { 34, 36, 35 };
        private static readonly int[] AZEL_SKILLS = new int[] { 46, 47, 48 };
        private static readonly int[] SHOT_SKILLS = new int[] { 43, 44, 45 };
        private static readonly int[] BANG_SKILLS = new int[] { 40, 41, 42 };
        private static readonly int[] GAMBA_SKILLS = new int[] { 49, 50, 51 };
        private static readonly int[] BEAST_SKILLS = new int[] { 52, 38, 37 };


        // AI群組 有編輯器可透過群組 索引出要的資料

        public static Dictionary<string, Data_Character_AI> CharacterAIGroupFilter(int _group)
        {
            // ToDictionary builds a new dictionary, so removing entries below leaves rawData
            // untouched. An empty AI type counts the same as "角色".
            var data = Data.Character_AI.rawData.Where(c => c.Value.群組 == _group && (string.IsNullOrEmpty(c.Value.AI類型) || c.Value.AI類型 == "角色"))
                 .ToDictionary(c => c.Key, c => c.Value);

            // Keys are collected first and removed after the loop, because a Dictionary cannot be
            // changed while it is being enumerated.
            List<string> rm = new List<string>();

            foreach (var item in data)
            {
                string name = item.Value.角色;
                Data_Character chara;
                if (Data.Character.TryGet(name, out chara))
                {
                    // Entries whose character row exists but fails the version check are dropped,
                    // as are entries whose character row is missing.
                    if (!chara.IsVersionValid() )
                    {
                        rm.Add(item.Key);
                    }
                }
				else
				{
					rm.Add(item.Key);
				}
            }

            for (int i = 0; i < rm.Count; i++)
            {
                data.Remove(rm[i]);
            }

            return data;
        }
        public static Dictionary<string, Data_Character_AI> MonsterAIGroupFilter(int _group)
        {
            // Only entries whose AI type is exactly "怪物" are kept; an empty type does not qualify
            // here.
            var data = Data.Character_AI.rawData.Where(c => c.Value.群組 == _group && c.Value.AI類型 == "怪物")
                 .ToDictionary(c => c.Key, c => c.Value);

            List<string> rm = new List<string>();

            foreach (var item in data)
            {
                string name = item.Value.角色;
                Data_Monster monster;
                if (!Data.Monster.TryGet(name, out monster))
                {
                    rm.Add(item.Key);
                    // Each dropped key is logged, unlike in the character filter.
                    DebugHelper.LogFormat("不存在的怪物:{0}", item.Key);
                }
            }

            for (int i = 0; i < rm.Count; i++)
            {
                data.Remove(rm[i]);
            }

            return data;
        }

        /// <summary>
        /// Returns three slots in the character's group order, not in argument order. For example,
        /// "noise" maps to {16, 9, 8}: if _id1 resolves to group 8, _id2 to 16 and _id3 to 9, the
        /// result is [_id2 table, _id3 table, _id1 table].
        /// </summary>
        public static Data_CharacterSkill[] GetSkillTables(string _character, string _id1, string _id2, string _id3, int _lv1, int _lv2, int _lv3)
        {
            var skillgroup = new List<Data_CharacterSkill>();
            skillgroup.Add(GetCharacterSkillTable(_id1, _lv1));
            skillgroup.Add(GetCharacterSkillTable(_id2, _lv2));
            skillgroup.Add(GetCharacterSkillTable(_id3, _lv3));

            // A slot stays null when no resolved table has that slot's group. An unknown character
            // leaves all three slots null.
            Data_CharacterSkill[] tables = new Data_CharacterSkill[3];

            int[] charaSkills = GetCharacterSkillGroupList(_character);

            for (int i = 0; i < charaSkills.Length; i++)
            {
                int id = charaSkills[i];

                // The first matching table wins, so if two ids share a group, only the earlier one
                // is placed.
                for (int j = 0; j < 3; ++j)
                {
                    Data_CharacterSkill table = skillgroup[j];
                    if (table != null && table.技能群組 == id)
                    {
                        tables[i] = table;
                        break;
                    }
                }
            }

            return tables;
        }

        /// <summary>
        /// Returns the shared static arrays themselves, so callers must not write into them.
        /// Unrecognised names get an empty array.
        /// </summary>
        private static int[] GetCharacterSkillGroupList(string _character)
        {
            switch(_character)
            {
                case "ace": return ACE_SKILLS;
                case "duc": return DUC_SKILLS;
                case "noise": return NOISE_SKILLS;
                case "horror": return HORROR_SKILLS;
                case "musashi": return MUSASHI_SKILLS;
                case "fox": return FOX_SKILLS;
                case "smoke": return SMOKE_SKILLS;
                case "fury": return FURY_SKILLS;
                case "joker": return JOKER_SKILLS;
                case "beauty": return BEAUTY_SKILLS;
                case "azel": return AZEL_SKILLS;
                case "shot": return SHOT_SKILLS;
                case "bang": return BANG_SKILLS;
                case "gamba": return GAMBA_SKILLS;
                case "beast": return BEAST_SKILLS;                    
            }
            return new int[0];
        }

        /// <summary>
        /// Uses _skillId only to find its group, then looks for any row in that group at level _lv.
        /// That row can be a different row from _skillId itself.
        /// </summary>
        public static Data_CharacterSkill GetCharacterSkillTable(string _skillId, int _lv)
        {
            var baseTable = Data.CharacterSkill[_skillId];
            var skills = Data.CharacterSkill.rawData.Where(c => c.Value.技能群組 == baseTable.技能群組 && c.Value.等級 == _lv)
                 .ToDictionary(c => c.Key, c => c.Value);

            // If several rows match, the first in enumeration order is returned. If none match,
            // FirstOrDefault yields a default pair whose Value is null, which GetSkillTables
            // checks for.
            return skills.FirstOrDefault().Value;
        }

        public static bool HasOffensiveCoverSystem(string _genre)
        {
            // Exactly these four genre strings return true; every other string, null included,
            // returns false.
            switch(_genre)
            {
                case "步槍":
                case "狙擊槍":
                case "連狙槍":
                case "飛行器":
                    return true;
                default: return false;
            }
        }

        public static bool IsChargeAttack(string _genre)
        {
            switch (_genre)
            {
                // "獵弓" is the only genre that returns true.
                case "獵弓":
                    return true;
                default: return false;
            }
        }

        public static bool IsRangedWeapon(string _genre)
        {
            switch (_genre)
            {
                case "雙刀":
                case "拳套":
                case "自爆":
                    return false;
                case "遠程":
                case "爆炸":
                default: return true;
            }
        }       

        /// <summary>
        /// Linear interpolation by level. For example, level 3 of 5 with min 10 and max 20 gives 10
        /// * (2 / 4) + 10 = 15.
        /// </summary>
        public static float GetFloat(int _currentLevel, int _maxLevel, float _min, float _max)
        {
            return (_max - _min) * ((float)(_currentLevel - 1) / (float)(_maxLevel - 1)) + _min;
        }

        public static int GetInt(int _currentLevel, int _maxLevel, int _min, int _max)
        {
            // Integer math multiplies before dividing and truncates toward zero. For example,
            // level 2 of 4 with min 0 and max 10 gives 10 * 1 / 3 = 3.
            return (_max - _min) * (_currentLevel - 1) / (_maxLevel - 1) + _min;
        }

        /// <summary>
        /// Returns only the growth above _min. For example, level 3 of 5 from 10 to 20 gives 15 -
        /// 10 = 5. Level 1 returns 0 without computing.
        /// </summary>
        public static float GetFloatGap(int _currentLevel, int _maxLevel, float _min, float _max)
        {
            if (_currentLevel == 1) return 0;
            var value = GetFloat(_currentLevel, _maxLevel, _min, _max);
            return value - _min;
        }

        /// <summary>
        /// Integer version of GetFloatGap, with the same truncation as GetInt.
        /// </summary>
        public static int GetIntGap(int _currentLevel, int _maxLevel, int _min, int _max)
        {
            if (_currentLevel == 1) return 0;
            var value = GetInt(_currentLevel, _maxLevel, _min, _max);
            return value - _min;
        }
    }
}
