/*
 * Static helpers over the game tables: skill rows for a character's three skill slots, rule checks
 * keyed by weapon genre text, and linear scaling of values by level.
 */
using Ixvirex.UI.Lobby.Store.Gatcha;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex
{
    public class TableHelper
    {

        //羅傑 반
        private static readonly int[] ACE_SKILLS = new int[] { 3, 2, 1 };
        //精靈 유령
        private static readonly int[] DUC_SKILLS = new int[] { 4, 5, 6 };
        //光音 빛 소리
        private static readonly int[] NOISE_SKILLS = new int[] { 16, 9, 8 };
        //耀魂 빛 영혼
        private static readonly int[] HORROR_SKILLS = new int[] { 10, 11, 12 };
        //武藏 무사시
        private static readonly int[] MUSASHI_SKILLS = new int[] { 13, 15, 17 };

        /// <summary>
        /// Loads each id at its own level, then orders the rows by the character's group list, so
        /// ret[i] is the row whose group equals the i-th group id. Example for "ace" ({3, 2, 1}):
        /// with _id1 in group 1, _id2 in group 3 and _id3 in group 2, ret is [skill2, skill3,
        /// skill1]. Unmatched slots stay null.
        /// </summary>
        public static Data_CharacterSkill[] GetSkillTables(string _character, string _id1, string _id2, string _id3, int _lv1, int _lv2, int _lv3)
        {
            List<Data_CharacterSkill> skillList = new List<Data_CharacterSkill>();
            skillList.Add(GetSkillTable(_id1, _lv1));
            skillList.Add(GetSkillTable(_id2, _lv2));
            skillList.Add(GetSkillTable(_id3, _lv3));
            Data_CharacterSkill[] ret = new Data_CharacterSkill[3];
            int[] skillGroupList = GetSkillGroupList(_character);
            for (int i = 0; i < skillGroupList.Length; i++)
            {
                var skillGroupId = skillGroupList[i];
                for (int j = 0; j < 3; j++)
                {
                    var skill = skillList[j];
                    if (skill != null && skill.技能群組 == skillGroupId)
                    {
                        ret[i] = skill;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Keys match exactly, case included. An unknown character gets an empty array, so
        /// GetSkillTables returns three nulls.
        /// </summary>
        private static int[] GetSkillGroupList(string _character)
        {
            switch (_character)
            {
                case "ace":
                    return ACE_SKILLS;
                case "duc":
                    return DUC_SKILLS;
                case "noise":
                    return NOISE_SKILLS;
                case "horror":
                    return HORROR_SKILLS;
                case "musashi":
                    return MUSASHI_SKILLS;
                default:
                    return new int[] { };
            }
        }

        /// <summary>
        /// The id only selects the skill group. The row returned is the one in that group at level
        /// _lv, possibly under another key, or null when none exists.
        /// </summary>
        public static Data_CharacterSkill GetSkillTable(string _skillId, int _lv)
        {
            Data_CharacterSkill baseTable = Data.CharacterSkill[_skillId];
            var skills = Data.CharacterSkill.rawData
                .Where(c => c.Value.技能群組 == baseTable.技能群組 && c.Value.等級 == _lv)
                .ToDictionary(c => c.Key, c => c.Value);
            return skills.FirstOrDefault().Value;
        }

        /// <summary>
        /// True only for the first three genres. The listed false genres and any unknown text fall
        /// through to default.
        /// </summary>
        public static bool HasOffensiveCoverSystem(string _genre)
        {
            switch (_genre)
            {
                case "步槍":
                case "狙擊槍":
                case "連狙槍":
                    return true;
                case "雙槍":
                case "獵弓":
                case "雙刀":
                case "撲克牌":
                case "火焰槍":
                case "重機槍":
                case "電磁槍":
                case "巨型砲":
                default:
                    return false;
            }
        }

        /// <summary>
        /// True only for "獵弓"; every other genre, unknown ones included, returns false.
        /// </summary>
        public static bool IsChargeAttack(string _genre)
        {
            switch (_genre)
            {
                case "獵弓":
                    return true;
                case "步槍":
                case "狙擊槍":
                case "連狙槍":
                case "雙槍":
                case "雙刀":
                case "撲克牌":
                case "火焰槍":
                case "重機槍":
                case "電磁槍":
                case "巨型砲":
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only "雙刀" counts as not ranged, and unknown genres count as ranged.
        /// </summary>
        public static bool IsRangedWeapon(string _genre)
        {
            switch (_genre)
            {
                case "雙刀":
                    return false;
                case "步槍":
                case "狙擊槍":
                case "連狙槍":
                case "雙槍":
                case "獵弓":
                case "撲克牌":
                case "火焰槍":
                case "重機槍":
                case "電磁槍":
                case "巨型砲":
                default:
                    return true;
            }
        }

        /// <summary>
        /// Linear interpolation from _min at level 1 to _max at _maxLevel. Example: level 3 of 5
        /// from 10 to 30 gives 20 * 0.5 + 10 = 20.
        /// </summary>
        public static float GetFloat(int _currentLevel, int _maxLevel, float _min, float _max)
        {
            return ((_max - _min) * ((_currentLevel - 1f) / (_maxLevel - 1f))) + _min;
        }

        /// <summary>
        /// Multiplies before dividing, and the division truncates toward zero. Example: level 2 of
        /// 4 from 0 to 10 gives 10 / 3 = 3. A _maxLevel of 1 throws DivideByZeroException.
        /// </summary>
        public static int GetInt(int _currentLevel, int _maxLevel, int _min, int _max)
        {
            return ((_max - _min) * (_currentLevel - 1) / (_maxLevel - 1)) + _min;
        }

        /// <summary>
        /// Returns the increase over _min. Level 1 returns 0 before any division, so even a
        /// one-level table works there.
        /// </summary>
        public static float GetFloatGap(int _currentLevel, int _maxLevel, float _min, float _max)
        {
            if (_currentLevel == 1) { return 0; }
            float ret = GetFloat(_currentLevel, _maxLevel, _min, _max);
            return ret - _min;
        }

        /// <summary>
        /// Example: level 3 of 5 from 100 to 200 gives 150, so the gap is 50.
        /// </summary>
        public static int GetIntGap(int _currentLevel, int _maxLevel, int _min, int _max)
        {
            if (_currentLevel == 1) { return 0; }
            int ret = GetInt(_currentLevel, _maxLevel, _min, _max);
            return ret - _min;
        }
    }
}
