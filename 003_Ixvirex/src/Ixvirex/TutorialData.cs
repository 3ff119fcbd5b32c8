/*
 * Fixed tutorial values plus the stored outcome of the first tutorial PvP match. The constants and
 * static arrays are tables for steps, tutorial AI groups and skills, while FirstPvPWon and
 * RecordGameResult share one per-account PlayerPrefs key.
 */
namespace Ixvirex
{
    using UnityEngine;

    public class TutorialData
    {
        public const TutorialStep LOCAL_FINAL_STEP = (TutorialStep)226;
        public const int SERVER_FINAL_STEP = (int)ServerTutorialStep.TutorialCompleted;
        public const int RID_START_INDEX = -1;
         
        public enum ButtonType
        {
            Attack = 0,
            Dodge = 1,
            Reload = 2,
            Skill_1 = 3,
            Skill_2 = 4,
            Skill_3 = 5,
            Item = 6,
            MedKit = 7,
            SkillHint = 8,
        }

        public static readonly int[] OffensiveAIGroups = new int[] { 2, 3 };
        public static readonly int[] AIGroupMembersCount = new int[] { 2, 2, 1, 3 };
        public static readonly string[] SkillList = new string[]
        {
            "2001",
            "2007",
            "2013"
        };

        /// <summary>
        /// True only for group index 2 with _rid equal to RID_START_INDEX, i.e. -1; any other pair
        /// gives false.
        /// </summary>
        public static bool IsRespawnAndMoveToLocation(int _groupIndex, int _rid)
        {
            return (_groupIndex == 2 && _rid == RID_START_INDEX);
        }
        #region 單人教學戰鬥結果 (判斷會不會顯示騎兵特斯拉圖片)

        public static bool FirstPvPWon
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so this reads false until
            // RecordGameResult stores a win for the current account.
            get
            {
                string key = PrefsKey.GetKeyWithAccount("tutorial_first_pvp_won");
                int won = PlayerPrefs.GetInt(key);
                return (won == 1);
            }
        }

        public static void RecordGameResult(bool _hasWon)
        {
            string key = PrefsKey.GetKeyWithAccount("tutorial_first_pvp_won");
            PlayerPrefs.SetInt(key, _hasWon ? 1 : 0);
        }
        #endregion
    }
}
