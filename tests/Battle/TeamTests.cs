using System.Linq;
using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
using Ixvirex.UI.Lobby.Battle;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A PvP team with a second player (its own connection): invites, the join-team link, kick and leave, the custom room, cancelling matchmaking.</summary>
    public class TeamTests : System.IDisposable
    {
        // the room as the client last heard it (team_info; null once left)
        STeamInfo mTeam;

        public TeamTests()
        {
            SinglePlayTests.EnterWithHost();
            TeamInfo.Instance.Clear();
            ClientData.Instance.Socket_TeamInfo += OnTeamInfo;
        }

        public void Dispose()
        {
            ClientData.Instance.Socket_TeamInfo -= OnTeamInfo;
            SinglePlayTests.Leave();
        }

        void OnTeamInfo(STeamInfo _info)
        {
            mTeam = _info;
        }

        int Members { get { return mTeam == null ? 0 : mTeam.members.Length; } }

        const System.Reflection.BindingFlags ANY = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

        static object Call(object _o, string _method, params object[] _args)
        {
            return _o.GetType().GetMethod(_method, ANY).Invoke(_o, _args);
        }

        static object Field(object _o, string _name)
        {
            return _o.GetType().GetField(_name, ANY).GetValue(_o);
        }

        /// <summary>A room of this mode made as the mode's page asks for it, this player its host.</summary>
        void CreateRoom(GameMode _mode, int _region = 1)
        {
            RoleData role = ClientData.Instance.Roles["ace"];
            var create = new CTeamCreate { mode = (int)_mode, weapon = role.Gun, role = role.Name, skin = role.Skin, friend = string.Empty, nteam = 2, team_size = 4, region = _region, map = "mp_1002" };
            SocketRequestFactory.Create(SocketReqMode.Default, "team_create " + JsonTools.ToJson(create)).Send();
            LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated && Members == 1);
        }

        /// <summary>The peer's own room, as its client would ask for it.</summary>
        static void PeerRoom(Peer _peer)
        {
            string gun = (string)_peer.Record["roles"]["ace"]["gun"];
            _peer.Send("team_create {\"mode\":1,\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + gun + "\",\"nteam\":2,\"team_size\":4,\"region\":1,\"map\":\"mp_1002\"}");
            _peer.Wait("team_create");
        }

        [Fact]
        public void AnInvitedPlayerJoinsTheRoomAndTheHostKicksThemOut()
        {
            using (var peer = new Peer("Kite1"))
            {
                CreateRoom(GameMode.Assault);
                // the invite page's row button: the peer gets the invite and joins with its own role
                var invitePage = SceneTable.Spawn("MembersInvitePanel", typeof(Ixvirex.UI.Lobby.Members.Invite.MembersInvitePanel)).GetComponent<Ixvirex.UI.Lobby.Members.Invite.MembersInvitePanel>();
                Call(invitePage, "SendMemberInvite", peer.Fuid);
                string team = (string)peer.Wait("team_invite")["team_id"];
                string gun = (string)peer.Record["roles"]["ace"]["gun"];
                peer.Send("team_join {\"team_id\":\"" + team + "\",\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + gun + "\"}");
                LobbyWorld.RunUntil(() => Members == 2);
                Assert.Equal(ClientData.Instance.UserData.fuid, mTeam.members[0].fuid);
                Assert.Equal(peer.Fuid, mTeam.members[1].fuid);
                // the room card's kick: the peer is told and the room is this player's alone again
                var card = SceneTable.Spawn("CustomGameRoomMember", typeof(CustomGameRoomMember)).GetComponent<CustomGameRoomMember>();
                Call(card, "Callback_Kick", peer.Fuid);
                Assert.Equal(1, (int)peer.Wait("kicked_from_team")["result"]);
                LobbyWorld.RunUntil(() => Members == 1);
                Assert.True(TeamInfo.Instance.IsTeamCreated);
                Object.Destroy(invitePage.gameObject);
                Object.Destroy(card.gameObject);
            }
        }

        [Fact]
        public void TheJoinTeamLinkBringsThePlayerIntoTheRoomAndLeavingTakesThemOut()
        {
            // the start's audio manager, which the lobby plays its music through
            if (!AudioMixerManager.IsExists) AudioMixerManager.Init();
            Application.LoadLevel("Lobby2");
            LobbyWorld.RunUntil(() => Ixvirex.Lobby.Instance != null);
            using (var peer = new Peer("Wren2"))
            {
                PeerRoom(peer);
                peer.Send("get_team_invite_code");
                string link = (string)peer.Wait("get_team_invite_code")["args"]["url"];
                // the link reaches this device (the platform's message to Undead); the lobby joins by its code
                LobbyWorld.RunUntil(() => Undead.Instance != null);
                Undead.Instance.gameObject.SendMessage("ReceiveURIMessage", link);
                LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated && Members == 2, 15000);
                Assert.Equal(peer.Fuid, mTeam.members[0].fuid);
                Assert.Equal(2, peer.Wait("team_info", i => i["members"].AsArray().Count == 2)["members"].AsArray().Count);
                // leaving: the host's team is its own again
                CreateGameHelper.LeaveBattle();
                LobbyWorld.RunUntil(() => !TeamInfo.Instance.IsTeamCreated && mTeam == null);
                var left = peer.Wait("team_info", i => i["members"].AsArray().Count == 1);
                Assert.Equal(peer.Fuid, (string)left["members"][0]["fuid"]);
                // a code no room has any more is refused
                var joined = ClientData.Instance.WaitCommand("join_team_by_invite_code");
                string reply = null;
                joined.Event_OnDone += (c, v) => reply = v;
                peer.Send("team_leave");
                peer.Wait("team_leave");
                Undead.Instance.gameObject.SendMessage("ReceiveURIMessage", link);
                LobbyWorld.RunUntil(() => reply != null);
                Assert.Contains("\"result\":0", reply);
                Assert.False(TeamInfo.Instance.IsTeamCreated);
            }
        }

        [Fact]
        public void AHostsCallToTheLobbyReachesAPlayerThereWhoJoins()
        {
            using (var peer = new Peer("Finch4"))
            {
                PeerRoom(peer);
                // the call reaches this player in the lobby; the chat's notice joins with the player's last role
                STeamInvite call = null;
                ClientData.Instance.Socket_LobbyInviteBroadcast += d => call = d;
                peer.Send("lobby_invite");
                Assert.Equal(1, (int)peer.Wait("lobby_invite")["result"]);
                LobbyWorld.RunUntil(() => call != null);
                Assert.Equal("Finch4", call.name);
                var panel = SceneTable.Spawn("TeamInvitePanel", typeof(Ixvirex.UI.Lobby.TeamInvitePanel)).GetComponent<Ixvirex.UI.Lobby.TeamInvitePanel>();
                typeof(LobbyModal).GetField("m_TeamInvitePanel", ANY).SetValue(LobbyModal.Instance, panel);
                Ixvirex.UI.Lobby.Chat.CallbackModel.ConfirmLobbyInvite(call.team_id);
                LobbyWorld.RunUntil(() => Members == 2);
                Assert.Equal(peer.Fuid, mTeam.members[0].fuid);
                // a member who is not the host makes no call
                string reply = null;
                ClientData.Instance.WaitCommand("lobby_invite").Event_OnDone += (c, v) => reply = v;
                SocketRequestFactory.Create(SocketReqMode.Background, "lobby_invite").Send();
                LobbyWorld.RunUntil(() => reply != null);
                Assert.Contains("\"result\":0", reply);
                Object.Destroy(panel.gameObject);
            }
        }

        [Fact]
        public void TheCustomRoomsHostPicksTheMapAndAMemberChangesSides()
        {
            using (var peer = new Peer("Lark3"))
            {
                CreateRoom(GameMode.Assault, 0);
                var page = SceneTable.Spawn("CustomGameRoom", typeof(RectTransform), typeof(CustomGameRoomMain)).GetComponent<CustomGameRoomMain>();
                page.Show(GameMode.Assault, true);
                peer.Send("join_team_by_invite_code {\"code\":\"" + TeamInfo.Instance.TeamRoomID + "\",\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + (string)peer.Record["roles"]["ace"]["gun"] + "\"}");
                var model = (CustomGameRoomModel)Field(page, "mModel");
                LobbyWorld.RunUntil(() => model.Team1.Count == 2);
                Assert.True(model.IsHost);
                // the map arrow: the host's pick goes to the room, and the member is told it
                CustomGameRoomEventDispatcher.NextMap();
                Assert.Equal("mp_2001", model.CurrentMap);
                Assert.Equal("mp_2001", (string)peer.Wait("team_info", i => (string)i["map"] == "mp_2001")["map"]);
                // the member goes over to the other side: the host's room shows it there
                peer.Send("team_change");
                LobbyWorld.RunUntil(() => model.Team2.Count == 1);
                Assert.Equal(peer.Fuid, model.Team2[0].FUID);
                Assert.Single(model.Team1);
                Object.Destroy(page.gameObject);
            }
        }

        [Fact]
        public void CancellingTheMatchWaitStopsTheMatching()
        {
            CreateRoom(GameMode.Escort);
            bool cancelled = false, matched = false;
            ClientData.Instance.Socket_MatchCancel += () => cancelled = true;
            ClientData.Instance.Socket_MatchStart += d => matched = true;
            CreateGameHelper.Battle();
            var waitPanel = SceneTable.Spawn("MatchWaitPanel", typeof(MatchWaitPanel)).GetComponent<MatchWaitPanel>();
            waitPanel.Show(1);
            var wait = ClientData.Instance.WaitCommand("waiting_start");
            bool waiting = false;
            wait.Event_OnDone += (c, v) => waiting = true;
            LobbyWorld.RunUntil(() => waiting);
            // the wait panel's cancel: the server takes the room off the waiting list
            ((UnityEngine.UI.Button)Field(Field(waitPanel, "m_Buttons"), "Cancel")).onClick.Invoke();
            LobbyWorld.RunUntil(() => cancelled);
            System.DateTime until = System.DateTime.UtcNow.AddSeconds(12);
            LobbyWorld.RunUntil(() => System.DateTime.UtcNow > until, 15000);
            Assert.False(matched);
            // cancelling again finds nothing waiting
            cancelled = false;
            var again = ClientData.Instance.WaitCommand("match_cancel");
            string reply = null;
            again.Event_OnDone += (c, v) => reply = v;
            SocketRequestFactory.Create(SocketReqMode.Background, "match_cancel").Send();
            LobbyWorld.RunUntil(() => reply != null);
            Assert.Contains("\"result\":0", reply);
            Object.Destroy(waitPanel.gameObject);
        }
    }
}
