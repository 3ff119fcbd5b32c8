using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>PvP rooms from the lobby the start opens: the game toggle, the mode pages' buttons, the room's start, matching,
    /// loading and the battle to its result, against the stand-in server.</summary>
    public class MultiPlayTests
    {
        /// <summary>This player's record on the server of the start's lobby.</summary>
        internal static JsonObject Me()
        {
            return Server.Players.ByFuid(ClientData.Instance.UserData.fuid);
        }

        /// <summary>The main menu's game toggle, the game mode page's multi-play (or training) button, then the mode's
        /// button: the room page, its room created on the server (the team_create reply).</summary>
        internal static JsonNode Room(GameMode _mode, bool _training = false)
        {
            Field<ToggleEx>(Page<MainMenuPanel>(), "m_GameToggle").isOn = true;
            Assert.Equal(LobbyPage.GameMode, Ixvirex.Lobby.Instance.currentPage);
            Field<Button>(Page<GameModePanel>(), _training ? "m_TrainingButton" : "m_MultiPlayButton").onClick.Invoke();
            Assert.Equal(LobbyPage.MultiPlayGame, Ixvirex.Lobby.Instance.currentPage);
            string reply = null;
            ClientData.Instance.WaitCommand("team_create").Event_OnDone += (c, v) => reply = v;
            string button = _mode == GameMode.DoA ? "m_DeadOrAliveButton" : "m_" + _mode + "Button";
            object mode = Field<object>(Page<MultiPlayPanel>(), button);
            ((Button)mode.GetType().GetField("button").GetValue(mode)).onClick.Invoke();
            Assert.Equal(LobbyPage.GameSelectRole, Ixvirex.Lobby.Instance.currentPage);
            Frames(() => reply != null && TeamInfo.Instance.TeamSize == 1);
            return JsonNode.Parse(reply);
        }

        /// <summary>The room page's start button: this player is ready and its room waits for an opponent.</summary>
        internal static void Start()
        {
            bool waiting = false;
            ClientData.Instance.WaitCommand("waiting_start").Event_OnDone += (c, v) => waiting = true;
            Field<Button>(Page<BattleMemberPanel>(), "m_StartBattleButton").onClick.Invoke();
            Frames(() => waiting);
        }

        /// <summary>Frames until the battle begins in the map scene (a room alone is matched after its wait).</summary>
        internal static void UntilBegin()
        {
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 60000);
        }

        /// <summary>The time moved past its end (as the debug page's quick clear does): the server ends the battle.</summary>
        internal static void TimeUp()
        {
            ClientData.Instance.Final = null;
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("gameTime {\"patch\":-9999999}");
            LobbyWorld.RunUntil(() => ClientData.Instance.Final != null, 10000);
        }

        [Fact]
        public void EachModeButtonOpensARoomOfItsModeAndTrainingACustomRoom()
        {
            // each mode page button makes a room of its mode; the lobby's back button leaves it (team_leave) for the next
            InLobby(p => { }, info =>
            {
                foreach (GameMode mode in new[] { GameMode.Assault, GameMode.Occupy, GameMode.DeathMatch, GameMode.DoA, GameMode.Alliance })
                {
                    JsonNode room = Room(mode);
                    Assert.Equal((int)mode, (int)room["mode"]);
                    Assert.Equal(1, (int)room["region"]);
                    Field<Button>(Ixvirex.Lobby.Instance, "m_BackButton").onClick.Invoke();
                    Frames(() => !TeamInfo.Instance.IsTeamCreated && Ixvirex.Lobby.Instance.currentPage == LobbyPage.MultiPlayGame);
                    Field<Button>(Ixvirex.Lobby.Instance, "m_BackButton").onClick.Invoke();
                }
                // training: a custom room (region 0) on the mode's first map, its map picker shown
                JsonNode custom = Room(GameMode.Assault, true);
                Assert.Equal(0, (int)custom["region"]);
                var page = Page<CustomGameRoomMain>();
                Assert.True(Field<GameObject>(page, "m_CustomGameRoomUIRoot").activeSelf);
                Assert.Equal(Param.Data.AvailableMaps[GameMode.Assault][0], Field<CustomGameRoomModel>(page, "mModel").CurrentMap);
            });
        }

        [Theory]
        [InlineData(GameMode.Assault, typeof(MultiPlay))]
        [InlineData(GameMode.Occupy, typeof(OccupyMode))]
        [InlineData(GameMode.DeathMatch, typeof(DeathMatchMode))]
        [InlineData(GameMode.Escort, typeof(EscortMode))]
        public void ARoomOfEachModeIsMatchedLoadedPlayedAndEndsWithTheServersFinal(GameMode _mode, System.Type _logic)
        {
            // nobody else waits: after the wait the room is matched alone, loads its map and begins (escort, which no
            // mode button offers: the assault button's room as the debugger's custom battle turns it)
            bool escort = _mode == GameMode.Escort;
            PlayerPrefsManager.CustomBattleEnable.Value = escort;
            PlayerPrefsManager.CustomBattleMode.Value = ((int)_mode).ToString();
            PlayerPrefsManager.CustomBattleMap.Value = "mp_1002";
            try
            {
                InLobby(p => { }, info =>
                {
                    Room(escort ? GameMode.Assault : _mode);
                    Start();
                    Assert.True(Field<Canvas>(LobbyModal.Instance.MembersWaitReadyPanel, "m_Canvas").enabled);
                    UntilBegin();
                    Assert.Equal("mp_1002", Application.loadedLevelName);
                    Assert.Equal(_mode, ClientData.Instance.GameRoom.GameMode);
                    Assert.NotNull(GameLogic.Instance.GetComponentInChildren(_logic));
                    TimeUp();
                    Assert.Equal(GameLogic.Step.GameOver, GameLogic.Instance.CurrentStep);
                    Assert.Equal(50, ClientData.Instance.Final.reward.gamoney);
                });
            }
            finally
            {
                PlayerPrefsManager.CustomBattleEnable.Value = false;
            }
        }
    }
}
