using System;
using System.Collections.Generic;
using Ixvirex.UI.Lobby.Leaderboard;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    [Collection("NetworkManager")]
    public class LeaderboardTests
    {
        static List<LeaderboardRankData> Board(RankGroupType group, params string[] names)
        {
            var list = new List<LeaderboardRankData>();
            for (int i = 0; i < names.Length; i++)
                list.Add(new LeaderboardRankData("u" + i, names[i], false, false, "r1", 10, group, i + 1, 100 - i, 0, 0));
            return list;
        }

        [Fact]
        public void PagingShowsAFreshTierFromTheCacheAndAsksTheServerForAStaleOne()
        {
            using (var server = new LobbyServer())
            {
                LeaderboardRankModel.DestroyInstance();
                var model = LeaderboardRankModel.Instance;
                var none = new List<LeaderboardRankData>();
                var bronze = Board(RankGroupType.Bronze, "ann", "bob");
                long now = TimeTool.ConvertToUnixTime(DateTime.UtcNow);
                ClientData.Instance.Leaderboard.UpdateData(now - 10, now + 3600, now, bronze, none, none, none, none);
                int refreshed = 0;
                model.Event_RefreshList += () => refreshed++;

                LeaderboardEventDispatcher.OnNextRankGroupPage();
                Assert.Equal(RankGroupType.Bronze, model.CurrentGroupPage);
                Assert.Equal(1, refreshed);
                Assert.Same(bronze, model.CurrentGroupData);
                Assert.True(model.IsOpening());

                LeaderboardEventDispatcher.OnNextRankGroupPage();
                Assert.Equal(RankGroupType.Silver, model.CurrentGroupPage);
                Assert.Equal("ranking_list_by_group {\"group\":\"2\"}", server.Next("ranking_list_by_group"));
                Assert.Equal(1, refreshed);
                LeaderboardRankModel.DestroyInstance();
            }
        }

        [Fact]
        public void PagingStopsAtTheLowestAndTheTopTier()
        {
            LeaderboardRankModel.DestroyInstance();
            var model = LeaderboardRankModel.Instance;
            LeaderboardEventDispatcher.OnPreviousRankGroupPage();
            Assert.Equal(RankGroupType.None, model.CurrentGroupPage);

            var none = new List<LeaderboardRankData>();
            long now = TimeTool.ConvertToUnixTime(DateTime.UtcNow);
            var data = ClientData.Instance.Leaderboard;
            data.UpdateData(now, now, now, Board(RankGroupType.Bronze, "a"), none, none, none, none);
            data.UpdateData(now, now, now, none, Board(RankGroupType.Silver, "b"), none, none, none);
            data.UpdateData(now, now, now, none, none, Board(RankGroupType.Gold, "c"), none, none);
            data.UpdateData(now, now, now, none, none, none, Board(RankGroupType.Platinum, "d"), none);
            data.UpdateData(now, now, now, none, none, none, none, Board(RankGroupType.Diamond, "e"));
            for (int i = 0; i < 7; i++) LeaderboardEventDispatcher.OnNextRankGroupPage();
            Assert.Equal(RankGroupType.Diamond, model.CurrentGroupPage);
            Assert.Equal("e", model.CurrentGroupData[0].Name);
            LeaderboardRankModel.DestroyInstance();
        }
    }
}
