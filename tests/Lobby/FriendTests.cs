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
            using var online = new Peer("Deer6"); // online players are recommended first
            var deer = LobbyWorld.Server.Players.ByName("Deer6");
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

        /// <summary>Makes this player and the other one friends, as an accepted invitation leaves them.</summary>
        static string BefriendOther(string _name)
        {
            var other = LobbyWorld.Server.Players.ByName(_name);
            string fuid = (string)other["user"]["fuid"];
            LobbyWorld.Server.Players.Change(other, p => p["relations"] = new System.Text.Json.Nodes.JsonObject { [Client.UserData.fuid] = 2 });
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["relations"] = new System.Text.Json.Nodes.JsonObject { [fuid] = 2 });
            return fuid;
        }

        [Fact]
        public void FriendsSupportAWeaponMaterialRequestThatReachesTheBackpackWhenTheListIsOpened()
        {
            Assert.True(Client.CanAskWeaponMaterial);
            using (var yak = new Peer("Yak7"))
            {
                BefriendOther("Yak7");
                WeaponMaterialRequestData self = null;
                ClientData.DelegateAskWeaponMaterial onAsk = (r, e, s, l) => self = s;
                Client.Socket_AskWeaponMaterial += onAsk;
                Wait("ask_piece_request", () => FriendUtility.AskWeaponMaterial("70001"));
                Client.Socket_AskWeaponMaterial -= onAsk;
                Assert.Equal("70001", self.ItemId);
                Assert.False(Client.CanAskWeaponMaterial);

                string me = Client.UserData.fuid;
                Assert.Contains("\"result\":1", yak.Ask("support_piece_request {\"fuid\":\"" + me + "\"}"));
                Assert.Contains("\"result\":1", yak.Ask("support_piece_request {\"fuid\":\"" + me + "\"}"));
                Assert.Contains("E0212", yak.Ask("support_piece_request {\"fuid\":\"" + me + "\"}")); // a friend gives two at most

                Wait("piece_request_amount", FriendUtility.GetWeaponMaterialRequestAmount);
                Assert.Equal(2, Client.WeaponMaterialGot);

                List<WeaponMaterialSupportData> supporters = null;
                ClientData.DelegateGetWeaponMaterialList onList = (r, e, s, l, sup) => { self = s; supporters = sup; };
                Client.Socket_GetWeaponMaterialRequestList += onList;
                Wait("piece_request_list", FriendUtility.GetWeaponMaterialRequestList);
                Client.Socket_GetWeaponMaterialRequestList -= onList;
                Assert.Equal(new[] { "Yak7", "Yak7" }, supporters.Select(x => x.Nickname));
                Assert.Equal(new[] { 2, 5 }, self.Amount);
                Assert.Equal(5, Client.GetItemCountInBackpack("70001"));
                Assert.Equal(0, Client.WeaponMaterialGot);

                int status = -1;
                ClientData.DelegateAskWeaponMaterial onAgain = (r, e, s, l) => status = r;
                Client.Socket_AskWeaponMaterial += onAgain;
                Wait("ask_piece_request", () => FriendUtility.AskWeaponMaterial("70001"));
                Client.Socket_AskWeaponMaterial -= onAgain;
                Assert.Equal(0, status); // once a day
            }
        }

        [Fact]
        public void SupportingAFriendsRequestGivesAPieceForGoldAndAFriendWithoutOneIsRefused()
        {
            using (var ram = new Peer("Ram8"))
            {
                string fuid = BefriendOther("Ram8");
                int gold = Client.Gold;
                int status = -1;
                string error = null;
                WeaponMaterialRequestData ramsRequest = null;
                ClientData.DelegateSupportWeaponMaterial onSupport = (r, e, s, l, f, rw) => { status = r; error = e; ramsRequest = l == null ? null : l.SingleOrDefault(x => x.UId == fuid); };
                Client.Socket_SupportWeaponMaterial += onSupport;
                try
                {
                    Wait("support_piece_request", () => FriendUtility.SupportWeaponMaterial(fuid));
                    Assert.Equal("E0209", error); // nothing asked yet

                    ram.Ask("ask_piece_request {\"item_id\":\"70001\"}");
                    Wait("support_piece_request", () => FriendUtility.SupportWeaponMaterial(fuid));
                    Assert.Equal(1, status);
                    Assert.Equal(new[] { 1, 5 }, ramsRequest.Amount);
                    Assert.Equal(new[] { 1, 2 }, ramsRequest.Support);
                    Assert.Equal(2, Client.GetItemCountInBackpack("70001"));
                    Assert.Equal(gold + 50, Client.Gold);
                }
                finally
                {
                    Client.Socket_SupportWeaponMaterial -= onSupport;
                }
            }
        }
    }
}
