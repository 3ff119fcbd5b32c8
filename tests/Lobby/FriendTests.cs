using System.Collections.Generic;
using System.Linq;
using Ixvirex.UI.Lobby;
using Xunit;
using Relation = Ixvirex.FriendData.RelationType;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Recommended players, invitations by id, and answering invitations one or all at once (issue 13).</summary>
    public class FriendTests : System.IDisposable
    {
        public FriendTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        /// <summary>Sends through FriendUtility and runs frames until the reply has been handled.</summary>
        static void Wait(string _command, System.Action _send)
        {
            var wait = Client.WaitCommand(_command);
            _send();
            LobbyWorld.RunUntil(() => wait.IsDone);
        }

        [Fact]
        public void ARecommendedPlayerIsInvitedByIdAndNoLongerRecommended()
        {
            var deer = LobbyWorld.OtherPlayer("Deer6");
            string fuid = (string)deer["user"]["fuid"];
            List<FriendData> recommended = null;
            UnityEngine.Events.UnityAction<int, string, List<FriendData>> onList = (s, e, l) => recommended = l;
            Client.Socket_RecommandFriend += onList;
            try
            {
                Wait("recommend_friend", FriendUtility.GetRecommandList);
                Assert.Contains(recommended, f => f.UId == fuid && f.Name == "Deer6");

                Wait("invite_friend", () => FriendUtility.AddFriendByUID(fuid));
                Assert.Equal(Relation.Invite, Client.Friends[fuid].Relationship);
                Assert.Equal(0, (int)deer["relations"][Client.UserData.fuid]); // Deer6 sees the invitation

                Wait("recommend_friend", FriendUtility.GetRecommandList);
                Assert.DoesNotContain(recommended, f => f.UId == fuid);
            }
            finally
            {
                Client.Socket_RecommandFriend -= onList;
            }
        }

        [Fact]
        public void InvitationsAreRejectedOneAtATimeOrAllAcceptedOrAllRejected()
        {
            string me = Client.UserData.fuid;
            var inviters = new[] { "Elk1", "Elk2", "Elk3", "Elk4", "Elk5" }.Select(n => new OtherClient(n)).ToList();
            try
            {
                string[] fuids = new[] { "Elk1", "Elk2", "Elk3" }.Select(n => (string)LobbyWorld.Server.Players.ByName(n)["user"]["fuid"]).ToArray();
                foreach (var o in inviters.Take(3)) o.Ask("invite_friend {\"fuid\":\"" + me + "\"}");
                Wait("get_friend_list", () => FriendUtility.GetFriendList(true));
                Assert.All(fuids, f => Assert.Equal(Relation.BeInvited, Client.Friends[f].Relationship));

                Wait("reject_friend", () => FriendUtility.RejectFriend(fuids[0]));
                Assert.False(Client.Friends.ContainsKey(fuids[0]));
                Wait("accept_all_friend", FriendUtility.AcceptAllFriends);
                Assert.Equal(new[] { Relation.Friend, Relation.Friend }, fuids.Skip(1).Select(f => Client.Friends[f].Relationship));

                foreach (var o in inviters.Skip(3)) o.Ask("invite_friend {\"fuid\":\"" + me + "\"}");
                Wait("get_friend_list", () => FriendUtility.GetFriendList(true));
                Assert.Equal(4, Client.Friends.Count);
                Wait("reject_all_friend", FriendUtility.RejectAllFriends);
                Assert.Equal(fuids.Skip(1).OrderBy(f => f), Client.Friends.Keys.OrderBy(f => f));
            }
            finally
            {
                inviters.ForEach(o => o.Dispose());
            }
        }
    }
}
