using System.Linq;
using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>The server's battle events from its room state, applied by the mode's logic: this player against a second one (its own connection).</summary>
    public class BattleEventTests
    {
        /// <summary>This player's room from the lobby's pages and the peer's are matched against each other; both load and
        /// the battle begins. The peer's rid.</summary>
        internal static int Fight(GameMode _mode, Peer _peer)
        {
            MultiPlayTests.Room(_mode);
            MultiPlayTests.Start();
            // the peer's room of the same mode, all ready: the waiting room is its opponent
            string pick = "\"role\":\"ace\",\"skin\":\"001\",\"weapon\":\"" + (string)_peer.Record["roles"]["ace"]["gun"] + "\"";
            _peer.Send("team_create {\"mode\":" + (int)_mode + "," + pick + ",\"nteam\":2,\"team_size\":4,\"region\":1,\"map\":\"mp_1002\"}");
            _peer.Wait("team_create");
            bool loading = false;
            ClientData.Instance.WaitCommand("start_loading").Event_OnDone += (c, v) => loading = true;
            _peer.Send("ready_start {" + pick + "}");
            int rid = (int)_peer.Wait("OLEH")["rid"];
            _peer.Send("start_loading");
            // the peer has loaded once this player's loading knows both fighters
            LobbyWorld.RunUntil(() => loading, 30000);
            _peer.Send("loading_progress {\"progress\":1,\"reason\":\"done\",\"file\":\"\"}");
            _peer.Send("loading_complete");
            _peer.Wait("scene_transition", null, 60000);
            _peer.Send("scene_transition");
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 30000);
            Assert.Equal(_mode, ClientData.Instance.GameRoom.GameMode);
            return rid;
        }

        internal static int Hp(int _rid)
        {
            return Mathf.RoundToInt(CharacterStatus.Instance.GetPlayerEnergy(_rid, CharacterStatus.PlayerStatus.EnergyType.HP));
        }

        /// <summary>The peer's role steps into this player's sight (the peer's sync, as its client reports its moves); the HUD's
        /// fire button is held in bursts, each once the sight is on the foe again (the gun climbs as it fires), until the
        /// server counts the foe dead.</summary>
        internal static void Shoot(Peer _peer, int _victim)
        {
            Transform me = CharacterStatus.Instance.GetLocalPlayer().transform, view = CameraControlManager.Instance.MainCamTrans;
            Transform foe = CharacterStatus.Instance.Table[_victim].Owner.transform;
            Vector3 spot = view.position + view.forward * (Vector3.Distance(view.position, me.position) + 2);
            spot.y = me.position.y;
            LobbyWorld.RunUntil(() => Hp(_victim) > 0);
            _peer.Move(_victim, spot, Mathf.PI);
            LobbyWorld.RunUntil(() => Vector3.Distance(foe.position, spot) < 0.01f);
            while (Hp(_victim) > 0)
            {
                int hp = Hp(_victim);
                LobbyWorld.RunUntil(() => AttackManager.Instance.IsAimEnemy);
                StageHudTests.Fire(() => Hp(_victim) < hp);
            }
        }

        [Fact]
        public void AssaultHitsTakeHpAKillScoresAndTheVictimComesBack()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Jay4"))
                {
                    int foe = Fight(GameMode.Assault, peer);
                    int me = ClientData.Instance.GameRoom.Rid;
                    LobbyWorld.RunUntil(() => Hp(foe) == 1000);
                    // the peer's client puts its role beside this one; the server's state tick (gameState) leaves both where they were put
                    Transform mine = CharacterStatus.Instance.GetLocalPlayer().transform, his = CharacterStatus.Instance.Table[foe].Owner.transform;
                    Vector3 put = mine.position, home = put + new Vector3(8, 0, 0);
                    peer.Move(foe, home, Mathf.PI / 2);
                    LobbyWorld.RunUntil(() => Vector3.Distance(his.position, home) < 0.01f);
                    var tick = ClientData.Instance.WaitCommand("gameState");
                    LobbyWorld.RunUntil(() => tick.IsDone, 15000);
                    for (int i = 0; i < 10; i++) PlayerLoopDriver.Frame(Host.FrameTime);
                    Assert.True(Vector3.Distance(mine.position, put) < 0.01f && put != Vector3.zero, "this player's role at " + mine.position + ", put at " + put);
                    Assert.True(Vector3.Distance(his.position, home) < 0.01f, "the peer's role at " + his.position);
                    Shoot(peer, foe);
                    // the victim comes back where its client first put it, turned as it was
                    var back = ClientData.Instance.WaitCommand("revive");
                    NetworkFrame frame = CharacterStatus.Instance.GetNetworkFrame(foe);
                    Vector3 at = Vector3.zero;
                    Quaternion turn = Quaternion.identity;
                    back.Event_OnDone += (c, v) => { at = Field<Vector3>(frame, "mEndPosition"); turn = Field<Quaternion>(frame, "mEndQuaternion"); };
                    // the kill: the victim is down, the shooter's record and its team's score count it
                    LobbyWorld.RunUntil(() => CharacterStatus.Instance.GetAliveState(foe) == CharacterStatus.PlayerStatus.AliveState.DIED);
                    LobbyWorld.RunUntil(() => ClientData.Instance.GameKD.ContainsKey(me) && ClientData.Instance.GameKD[me].Kill == 1);
                    Assert.Equal(1, ClientData.Instance.GameKD[foe].Die);
                    Assert.Equal(1, UIManager.Instance.ScoreUI.MyTeamScore);
                    Assert.Equal(0, UIManager.Instance.ScoreUI.FoeScore);
                    // a dead fighter takes no more hits; after the wait it is back with full hp
                    LobbyWorld.RunUntil(() => CharacterStatus.Instance.GetAliveState(foe) == CharacterStatus.PlayerStatus.AliveState.ALIVE, 10000);
                    Assert.Equal(1000, Hp(foe));
                    LobbyWorld.RunUntil(() => back.IsDone);
                    Assert.True(Vector3.Distance(at, home) < 0.01f, "the peer's role back at " + at);
                    Assert.True(Quaternion.Angle(turn, Quaternion.Euler(0, 90, 0)) < 0.5f, "the peer's role back turned " + turn.eulerAngles);
                }
            });
        }

        [Fact]
        public void ADeathMatchRoundEndsWhenASideHasNobodyLeftAndEveryoneComesBack()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Rook5"))
                {
                    int foe = Fight(GameMode.DeathMatch, peer);
                    var mode = Object.FindObjectOfType<DeathMatchMode>();
                    Shoot(peer, foe);
                    // the peer's side has nobody left: the round is this side's (changeRound), which the mode plays out
                    LobbyWorld.RunUntil(() => typeof(DeathMatchMode).GetField("mChangeRoundCo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mode) != null);
                    LobbyWorld.RunUntil(() => UIManager.Instance.ScoreUI.MyTeamScore == 1);
                    Assert.Equal(0, UIManager.Instance.ScoreUI.FoeScore);
                    // the next round: everyone back
                    LobbyWorld.RunUntil(() => CharacterStatus.Instance.GetAliveState(foe) == CharacterStatus.PlayerStatus.AliveState.ALIVE, 10000);
                    Assert.Equal(1000, Hp(foe));
                }
            });
        }

        [Fact]
        public void AnEmoteReachesTheOtherPlayerAndTheVoiceChannelIsTheServersChoice()
        {
            InLobby(p => { }, info =>
            {
                // the start's audio manager, which the emote face's sound plays through
                if (!AudioMixerManager.IsExists) AudioMixerManager.Init();
                using (var peer = new Peer("Moth6"))
                {
                    Fight(GameMode.Assault, peer);
                    int me = ClientData.Instance.GameRoom.Rid;
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                    // the channel buttons ask the server; the channel changes once it answers
                    GameChatUI chat = UIManager.Instance.ChatUI;
                    typeof(GameChatUI).GetMethod("SendNewChannel", flags).Invoke(chat, new object[] { GameChatUI.emChatChannel.AllPlayers });
                    LobbyWorld.RunUntil(() => (GameChatUI.emChatChannel)typeof(GameChatUI).GetField("mCurrentChannel", flags).GetValue(chat) == GameChatUI.emChatChannel.AllPlayers);
                    // an emote from the HUD's menu (its button opens it, a face is pressed) goes to every fighter of the room
                    GameEmoUI emo = UIManager.Instance.EmoUI;
                    var menu = (UnityEngine.UI.Button)typeof(GameEmoUI).GetField("m_EmotionSelectButton", flags).GetValue(emo);
                    menu.onClick.Invoke();
                    SlideButton face = menu.GetComponentsInChildren<SlideButton>()[1];
                    UnityEngine.EventSystems.ExecuteEvents.Execute(face.gameObject, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
                    byte[] frame = peer.WaitRpc("RPC_EmotionFace");
                    int args = 14 + "RPC_EmotionFace".Length;
                    Assert.Equal(me, System.BitConverter.ToInt32(frame, args));
                    Assert.Equal(1, System.BitConverter.ToInt32(frame, args + 4));
                }
            });
        }

        [Fact]
        public void TheModesPointsAreTheServersOccupyHoldsItsPointAndDeathMatchBothBases()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Hare7"))
                {
                    Fight(GameMode.Occupy, peer);
                    LobbyWorld.RunUntil(() => OccupyPointManager.Instance.GetNowPoint() != null && OccupyPointManager.Instance.GetNowPoint().Inited);
                    Assert.Equal(1, OccupyPointManager.Instance.GetNowPoint().ID);
                }
            });
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Crow8"))
                {
                    Fight(GameMode.DeathMatch, peer);
                    LobbyWorld.RunUntil(() => BasePointManager.Instance.GetPoint(1).Inited && BasePointManager.Instance.GetPoint(2).Inited);
                }
            });
        }
    }
}
