using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Battle;
using Ixvirex.UI.Lobby.Members.Invite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A PvP room's page with a second player (its own connection): the invite page, the kick, the join-team link,
    /// the call to the lobby, the custom room's map and sides, cancelling the wait for a match.</summary>
    public class TeamTests
    {
        static void Back()
        {
            Field<Button>(Ixvirex.Lobby.Instance, "m_BackButton").onClick.Invoke();
        }

        static CustomGameRoomMain CustomRoom()
        {
            return Object.FindObjectOfType<CustomGameRoomMain>();
        }

        /// <summary>A place of the room's first side (its button).</summary>
        static Button Place(int _i)
        {
            return Field<Button>(Field<CustomGameRoomMember[]>(CustomRoom(), "m_Team1")[_i], "m_Button");
        }

        /// <summary>The error pop-up a refusal shows, closed by its confirm.</summary>
        static void ClosePopUp()
        {
            Frames(() => Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
            Assert.Equal(Localization.Get("錯誤代碼/E0002"), LobbyWorld.HintText());
            object buttons = Field<object>(HintPanel.Instance, "m_Buttons");
            ((Button)buttons.GetType().GetField("確認").GetValue(buttons)).onClick.Invoke();
            Frames(() => !Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
        }

        /// <summary>The peer's own room, as its client would ask for it.</summary>
        static void PeerRoom(Peer _peer)
        {
            string gun = (string)_peer.Record["roles"]["ace"]["gun"];
            _peer.Send("team_create {\"mode\":1,\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + gun + "\",\"nteam\":2,\"team_size\":4,\"region\":1,\"map\":\"mp_1002\"}");
            _peer.Wait("team_create");
        }

        static string Pick(Peer _peer)
        {
            return "\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + (string)_peer.Record["roles"]["ace"]["gun"] + "\"";
        }

        [Fact]
        public void AFriendInvitedFromTheInvitePageJoinsAndTheHostKicksThemOut()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Kite1"))
                {
                    Server.Players.Change(MultiPlayTests.Me(), p => p["relations"] = new JsonObject { [peer.Fuid] = 2 });
                    MultiPlayTests.Room(GameMode.Assault);
                    // the room's empty place opens the invite page; its friends' list has the peer online
                    Place(1).onClick.Invoke();
                    Assert.Equal(LobbyPage.MembersInvite, Ixvirex.Lobby.Instance.currentPage);
                    var page = Object.FindObjectOfType<MembersInvitePanel>();
                    MembersInviteCell row = Cell<MembersInviteCell>();
                    Field<Button>(row, "m_InviteButton").onClick.Invoke();
                    string team = (string)peer.Wait("team_invite")["team_id"];
                    // its link tab: the room's code for the share text
                    Field<ToggleEx>(page, "m_SnsToggle").isOn = true;
                    Frames(() => Field<GameObject>(page, "m_SnsPanelGo").activeSelf);
                    Assert.Equal(team, Field<SGetTeamInviteCode>(page, "mInviteData").args["code"]);
                    peer.Send("team_join {\"team_id\":\"" + team + "\"," + Pick(peer) + "}");
                    Frames(() => TeamInfo.Instance.TeamSize == 2);
                    // an id nobody online has is refused with its pop-up
                    string refused = null;
                    ClientData.Instance.WaitCommand("member_invite").Event_OnDone += (c, v) => refused = v;
                    Field<InputField>(page, "m_UserIdInputField").text = "nobody";
                    Field<Button>(page, "m_InviteByIdButton").onClick.Invoke();
                    Frames(() => refused != null);
                    Assert.Contains("\"result\":0", refused);
                    ClosePopUp();
                    // back in the room the peer has the second place; its card's kick sends them out
                    Back();
                    Assert.Equal(LobbyPage.GameSelectRole, Ixvirex.Lobby.Instance.currentPage);
                    Place(1).onClick.Invoke();
                    Field<Button>(LobbyModal.Instance.PlayerOperationModal, "m_KickButton").onClick.Invoke();
                    Assert.Equal(1, (int)peer.Wait("kicked_from_team")["result"]);
                    Frames(() => TeamInfo.Instance.TeamSize == 1);
                    Assert.True(TeamInfo.Instance.IsHost);
                }
            });
        }

        [Fact]
        public void AServerThatTurnsSnsInvitesOffHidesTheInvitePagesLinkTab()
        {
            InLobby(p => p["toggle"] = new JsonObject { ["snsInvite"] = 0 }, info =>
            {
                MultiPlayTests.Room(GameMode.Assault);
                Place(1).onClick.Invoke();
                Assert.Equal(LobbyPage.MembersInvite, Ixvirex.Lobby.Instance.currentPage);
                Assert.False(Field<ToggleEx>(Object.FindObjectOfType<MembersInvitePanel>(), "m_SnsToggle").gameObject.activeSelf);
            });
        }

        [Fact]
        public void TheJoinTeamLinkOpensTheRoomPageAndItsBackButtonLeavesTheRoom()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Wren2"))
                {
                    PeerRoom(peer);
                    peer.Send("get_team_invite_code");
                    string link = (string)peer.Wait("get_team_invite_code")["args"]["url"];
                    // the link reaches this device (the platform's message to Undead); the lobby joins by its code
                    Undead.Instance.gameObject.SendMessage("ReceiveURIMessage", link);
                    Frames(() => TeamInfo.Instance.IsTeamCreated && TeamInfo.Instance.TeamSize == 2);
                    Assert.Equal(LobbyPage.GameSelectRole, Ixvirex.Lobby.Instance.currentPage);
                    Assert.False(TeamInfo.Instance.IsHost);
                    // the back button: the room is the peer's alone again
                    Back();
                    Frames(() => !TeamInfo.Instance.IsTeamCreated);
                    Assert.Equal(peer.Fuid, (string)peer.Wait("team_info", i => i["members"].AsArray().Count == 1)["members"][0]["fuid"]);
                    // a code no room has any more is refused with its dialog, and no room is joined
                    string reply = null;
                    ClientData.Instance.WaitCommand("join_team_by_invite_code").Event_OnDone += (c, v) => reply = v;
                    peer.Send("team_leave");
                    peer.Wait("team_leave");
                    Undead.Instance.gameObject.SendMessage("ReceiveURIMessage", link);
                    Frames(() => reply != null);
                    Assert.Contains("\"result\":0", reply);
                    ClosePopUp();
                    Assert.False(TeamInfo.Instance.IsTeamCreated);
                }
            });
        }

        [Fact]
        public void TheRoomsCallToTheLobbyReachesAPlayerThereWhoJoins()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Finch4"))
                {
                    // the host's room shows the call button while places are free
                    MultiPlayTests.Room(GameMode.Occupy);
                    var requester = Field<LobbyTeamRequester>(Object.FindObjectOfType<BattleMemberPanel>(), "m_LobbyTeamRequester");
                    Assert.True(Field<GameObject>(requester, "m_Root").activeSelf);
                    // (the button counts its cool-down from the game's time 0)
                    LobbyWorld.RunUntil(() => Time.time > 10);
                    Field<Button>(requester, "m_RequestButton").onClick.Invoke();
                    JsonNode call = peer.Wait("wall", w => (int)w["type"] == 4);
                    Assert.Equal((int)GameMode.Occupy, (int)call["mode"]);
                    peer.Send("team_join {\"team_id\":\"" + (string)call["team_id"] + "\"," + Pick(peer) + "}");
                    Frames(() => TeamInfo.Instance.TeamSize == 2);
                    Assert.Equal(peer.Fuid, TeamInfo.Instance.TeamMate.fuid);
                }
            });
        }

        [Fact]
        public void TheCustomRoomsHostPicksTheMapAndChangesSides()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Lark3"))
                {
                    MultiPlayTests.Room(GameMode.Assault, true);
                    peer.Send("join_team_by_invite_code {\"code\":\"" + TeamInfo.Instance.TeamRoomID + "\"," + Pick(peer) + "}");
                    var model = Field<CustomGameRoomModel>(CustomRoom(), "mModel");
                    Frames(() => model.Team1.Count == 2);
                    Assert.True(model.IsHost);
                    // the map picker's arrow: the host's pick goes to the room, and the member is told it
                    Field<Button>(Field<CustomGameRoomMap>(CustomRoom(), "m_MapHandler"), "m_NextButton").onClick.Invoke();
                    Assert.Equal("mp_2001", model.CurrentMap);
                    Assert.Equal("mp_2001", (string)peer.Wait("team_info", i => (string)i["map"] == "mp_2001")["map"]);
                    // the side button: the host goes over to the other side, the member stays
                    Field<Button>(CustomRoom(), "m_TeamChangeButton").onClick.Invoke();
                    Frames(() => model.Team2.Count == 1);
                    Assert.Equal(ClientData.Instance.UserData.fuid, model.Team2[0].FUID);
                    Assert.Equal(peer.Fuid, model.Team1[0].FUID);
                }
            });
        }

        [Fact]
        public void ARoleChosenInTheRoomsListIsThePlayersRoleThere()
        {
            // the new player's second role, the stand-in server's data gives it
            InLobby(p => { }, info =>
            {
                STeamInfo team = null;
                System.Action<STeamInfo> onTeam = i => team = i;
                ClientData.Instance.Socket_TeamInfo += onTeam;
                MultiPlayTests.Room(GameMode.Assault);
                // the other role's cell in the room's list: the room has the player with it (player_set)
                var cell = Cell<Ixvirex.UI.Lobby.Members.MemberCell>(c => Field<Ixvirex.UI.Lobby.Members.MemberCellData>(c, "mData").RoleName != "ace");
                string role = Field<Ixvirex.UI.Lobby.Members.MemberCellData>(cell, "mData").RoleName;
                Field<Button>(cell, "m_Button").onClick.Invoke();
                Frames(() => team != null && team.members[0].role == role);
                ClientData.Instance.Socket_TeamInfo -= onTeam;
                // its battle stands it on the map in its model, the host's as the first role's (its animator's fire pose)
                MultiPlayTests.Start();
                MultiPlayTests.UntilBegin();
                Assert.NotNull(GameObject.Find(role + "_001").GetComponent<Animator>().runtimeAnimatorController);
            });
        }

        [Fact]
        public void CancellingTheWaitForAMatchStopsTheMatching()
        {
            InLobby(p => { }, info =>
            {
                bool matched = false;
                ClientData.Instance.Socket_MatchStart += d => matched = true;
                var room = Object.FindObjectOfType<BattleMemberPanel>();
                MultiPlayTests.Room(GameMode.Assault);
                // the wait panel's cancel (waiting_cancel): the start button is back
                MultiPlayTests.Start();
                string cancelled = null;
                ClientData.Instance.WaitCommand("waiting_cancel").Event_OnDone += (c, v) => cancelled = v;
                Field<Button>(LobbyModal.Instance.MembersWaitReadyPanel, "m_CancelButton").onClick.Invoke();
                Frames(() => cancelled != null);
                Assert.Contains("\"result\":1", cancelled);
                Assert.True(Field<Button>(room, "m_StartBattleButton").gameObject.activeSelf);
                // started again, the room's own cancel (ready_cancel) takes the ready mark back
                MultiPlayTests.Start();
                cancelled = null;
                ClientData.Instance.WaitCommand("ready_cancel").Event_OnDone += (c, v) => cancelled = v;
                Field<Button>(room, "m_CancelButton").onClick.Invoke();
                Frames(() => cancelled != null);
                Assert.Contains("\"result\":1", cancelled);
                // past the wait nobody is matched
                System.DateTime until = System.DateTime.UtcNow.AddSeconds(12);
                LobbyWorld.RunUntil(() => System.DateTime.UtcNow > until, 15000);
                Assert.False(matched);
                Assert.Equal(LobbyPage.GameSelectRole, Ixvirex.Lobby.Instance.currentPage);
            });
        }
    }
}
