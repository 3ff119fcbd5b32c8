/*
 * Fills the static Data tables with hand-made rows, then asks SinglePlayTableTools and
 * SinglePlayHelper what a stage draws from them. Rows are keyed by id and stay in the static
 * tables after a fact ends, so each fact writes its rows under ids and groups the other does not
 * use.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvirex;
using Xunit;

namespace Ixvirex.Tests.AI
{
    /// <summary>Which AI rows a single-play stage draws from, and who is spawned.</summary>
    [Collection("Engine")]
    public class SinglePlayAITests
    {
        [Fact]
        public void GroupFilterSplitsCharactersFromMonstersAndDropsUnknownOnes()
        {
            Data.Character.rawData["c_ace"] = new Data_Character { Id = "c_ace", 版號判斷 = "0" };
            Data.Monster.rawData["m_slime"] = new Data_Monster { Id = "m_slime", 連結物件 = "monster031" };
            // Group 41 gets a typed character row, an untyped one, and one naming a character
            // absent from the table, plus a known and an unknown monster; the last row is in group
            // 42.
            AiRow("g41_bot", 41, "角色", "c_ace", "1");
            AiRow("g41_bot_untyped", 41, "", "c_ace", "0");
            AiRow("g41_ghost", 41, "角色", "c_nobody", "0");
            AiRow("g41_slime", 41, "怪物", "m_slime", "0");
            AiRow("g41_blob", 41, "怪物", "m_nobody", "0");
            AiRow("g42_bot", 42, "角色", "c_ace", "0");

            // Both character rows pass, with the empty type counted as a character; keys are
            // sorted because the filter's own order is not asserted.
            Assert.Equal(new[] { "g41_bot", "g41_bot_untyped" }, SinglePlayTableTools.CharacterAIGroupFilter(41).Keys.OrderBy(k => k));
            // The unknown monster row and the group 42 row are both left out.
            Assert.Equal(new[] { "g41_slime" }, SinglePlayTableTools.MonsterAIGroupFilter(41).Keys);
        }

        [Fact]
        public void StageSpawnsMustAppearMonstersThenFillsFromThePool()
        {
            // RoleInfo starts empty, and the player's battle role is set before anything spawns.
            ClientData.Instance.GameRoom.RoleInfo = new Dictionary<int, GameRoleData>();
            ClientData.Instance.battleRole = new RoleData("ace", new Dictionary<string, object> { { "role_id", "ace" }, { "level", 3 }, { "gun", "g1" } });
            Data.Monster.rawData["m_boss"] = new Data_Monster { Id = "m_boss", 連結物件 = "monster051" };
            Data.Monster.rawData["m_imp"] = new Data_Monster { Id = "m_imp", 連結物件 = "monster052" };
            Data.Monster.rawData["m_bat"] = new Data_Monster { Id = "m_bat", 連結物件 = "monster053" };
            Data.Monster_Skill.rawData["m_boss"] = new Data_Monster_Skill { Id = "m_boss" };
            Data.Monster_Skill.rawData["m_imp"] = new Data_Monster_Skill { Id = "m_imp" };
            Data.Monster_Skill.rawData["m_bat"] = new Data_Monster_Skill { Id = "m_bat" };
            AiRow("g51_boss", 51, "怪物", "m_boss", "1");
            AiRow("g51_imp", 51, "怪物", "m_imp", "0");
            AiRow("g52_bat", 52, "怪物", "m_bat", "0");

            // No allies; three foes: the boss must appear and the two other slots draw imps.
            SinglePlayHelper.InitialAIData(50, 0, 51, 3);

            // Only group 51 is loaded: the boss and imp bundles appear once each although two imps
            // spawn, plus a shared weapon bundle, while the bat of group 52 is absent.
            Assert.Equal(new[] { "monster/monster_051_01", "monster/monster_052_01", "monster/monster_weapon" },
                SinglePlayHelper.PreloadBundleList.OrderBy(p => p));
            // The spawned monsters are not added to RoleInfo.
            Assert.Empty(ClientData.Instance.GameRoom.RoleInfo);
        }

        private static void AiRow(string id, int group, string type, string role, string mustAppear)
        {
            // Both skin bounds are 1 and the HP multiplier is 1, so nothing about these rows
            // varies between runs.
            var row = new Data_Character_AI
            {
                Id = id, 群組 = group, AI類型 = type, 角色 = role, 是否必出RawData = mustAppear,
                隨機skin最小值 = 1, 隨機skin最大值 = 1, 血量倍率 = 1f,
            };
            // OnLoaded runs once every field, including the raw must-appear string, is set, and
            // before the row enters the table the filters read.
            row.OnLoaded();
            Data.Character_AI.rawData[id] = row;
        }
    }
}
