using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A PvP room from the lobby through matching, loading and the battle to its result, against the stand-in server.</summary>
    public class MultiPlayTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        [Theory]
        [InlineData(GameMode.Assault, typeof(MultiPlay))]
        [InlineData(GameMode.Occupy, typeof(OccupyMode))]
        [InlineData(GameMode.Escort, typeof(EscortMode))]
        [InlineData(GameMode.DeathMatch, typeof(DeathMatchMode))]
        public void ARoomOfEachModeIsMatchedLoadedPlayedAndEndsWithTheServersFinal(GameMode _mode, System.Type _logic)
        {
            SinglePlayTests.EnterWithHost();
            ClientData.Instance.Final = null;
            // the room as the mode's map page asks for it
            RoleData role = ClientData.Instance.Roles["ace"];
            var create = new CTeamCreate { mode = (int)_mode, weapon = role.Gun, role = role.Name, skin = role.Skin, friend = string.Empty, nteam = 2, team_size = 4, region = 1, map = "mp_1002" };
            SocketRequestFactory.Create(SocketReqMode.Default, "team_create " + JsonTools.ToJson(create)).Send();
            LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated);
            CreateGameHelper.Battle();
            // nobody else waits: after the wait the room is matched alone, loads and begins
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 50000);
            Assert.Equal(_mode, ClientData.Instance.GameRoom.GameMode);
            Assert.NotNull(GameLogic.Instance.GetComponentInChildren(_logic));
            // the time moved past its end (as the debug page's quick clear does): the server ends the battle
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("gameTime {\"patch\":-9999999}");
            LobbyWorld.RunUntil(() => ClientData.Instance.Final != null, 10000);
            Assert.Equal(GameLogic.Step.GameOver, GameLogic.Instance.CurrentStep);
            Assert.Equal(50, ClientData.Instance.Final.reward.gamoney);
        }
    }
}
