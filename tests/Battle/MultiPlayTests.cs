using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A PvP room from the lobby through matching, loading and the battle to its result, against the stand-in server.</summary>
    public class MultiPlayTests
    {
        [Fact]
        public void AnAssaultRoomIsMatchedLoadedPlayedAndEndsWithTheServersFinal()
        {
            LobbyWorld.Enter();
            Host.Setup();
            if (LobbyModal.Instance == null) Object.DontDestroyOnLoad(SceneTable.Spawn("LobbyModal", typeof(LobbyModal)));
            ClientData.Instance.Final = null;
            CreateGameHelper.TeamCreate();
            LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated);
            CreateGameHelper.Battle();
            // nobody else waits: after the wait the room is matched alone, loads and begins
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 50000);
            Assert.Equal(GameMode.Assault, ClientData.Instance.GameRoom.GameMode);
            Assert.NotNull(Object.FindObjectOfType<MultiPlay>());
            // the time moved past its end (as the debug page's quick clear does): the server ends the battle
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("gameTime {\"patch\":-9999999}");
            LobbyWorld.RunUntil(() => ClientData.Instance.Final != null, 10000);
            Assert.Equal(GameLogic.Step.GameOver, GameLogic.Instance.CurrentStep);
            Assert.Equal(50, ClientData.Instance.Final.reward.gamoney);
            SinglePlayTests.Leave();
        }
    }
}
