using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Leaderboard;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Friends, leaderboard and profile through the stand-in server (issue 13).</summary>
    public class SocialTests : System.IDisposable
    {
        public SocialTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        [Fact]
        public void InviteByNameReachesTheOtherPlayerAndAnUnknownNameIsRefused()
        {
            var other = LobbyWorld.OtherPlayer("Hawk7");
            int status = -1;
            UnityEngine.Events.UnityAction<int, string> onInvite = (s, e) => status = s;
            Client.Socket_InviteFriend += onInvite;
            try
            {
                var wait = Client.WaitCommand("invite_friend_by_name");
                FriendUtility.AddFriendByName("Hawk7");
                LobbyWorld.RunUntil(() => wait.IsDone);
                Assert.Equal(1, status);
                Assert.Equal(0, (int)other["relations"][Client.UserData.fuid]); // invited by this player

                wait = Client.WaitCommand("invite_friend_by_name");
                FriendUtility.AddFriendByName("nobody");
                LobbyWorld.RunUntil(() => wait.IsDone);
                Assert.Equal(0, status);
            }
            finally
            {
                Client.Socket_InviteFriend -= onInvite;
            }
        }

        [Fact]
        public void RankingListFillsTheLeaderboardWithThePlayersTier()
        {
            LobbyWorld.OtherPlayer("Wolf3");
            bool? ok = null;
            UnityEngine.Events.UnityAction<bool> onList = r => ok = r;
            Client.Socket_RankingList += onList;
            LeaderboardSocketRequest.GetRankingList();
            LobbyWorld.RunUntil(() => ok != null);
            Client.Socket_RankingList -= onList;

            Assert.True(ok);
            Assert.True(Client.Leaderboard.MyRankData.IsMe);
            Assert.Equal(RankGroupType.Bronze, Client.Leaderboard.MyRankData.RankGroup);
            Assert.Contains(Client.Leaderboard.Bronze, r => r.Name == "Wolf3");
        }

        [Fact]
        public void ResetMugshotGoesBackToTheRolesHead()
        {
            LobbyWorld.Server.Players.SetMugshot(Client.Account, "http://127.0.0.1/uploads/1");
            bool? ok = null;
            UnityEngine.Events.UnityAction<bool> onReset = r => ok = r;
            Client.Socket_ResetMugshot += onReset;
            LobbyWorld.Request("reset_mugshot");
            Client.Socket_ResetMugshot -= onReset;

            Assert.True(ok);
            Assert.Equal(0, Client.UserData.mugshot.customized);
            Assert.Equal(0, (int)LobbyWorld.Me["user"]["mugshot"]["customized"]);
        }
    }
}
