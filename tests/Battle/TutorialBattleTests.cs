using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>The tutorial battle a new player is sent to after the login, through the client's own code and the stand-in server.</summary>
    public class TutorialBattleTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        [Fact]
        public void ANewPlayerWithNoNameIsSentToTheTutorialBattleWhichBegins()
        {
            LobbyWorld.Enter();
            Host.Setup();
            if (LobbyModal.Instance == null) Object.DontDestroyOnLoad(SceneTable.Spawn("LobbyModal", typeof(LobbyModal)));
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["tutorial"] = 0);
            LobbyWorld.Request("get_player_initial_data");
            TutorialSwitch.ClearLocalData();
            // the route the login takes for a player who has not finished the tutorial (Login2, step 4)
            TutorialSwitch.Launch();
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
            Assert.Equal("mp_2001", Application.loadedLevelName);
            Assert.Equal(GameMode.Tutorial, ClientData.Instance.GameRoom.GameMode);
            Assert.NotNull(Object.FindObjectOfType<TutorialStageMain>());
            Assert.Equal(Data.Character["1"].HP值, CharacterStatus.Instance.GetPlayerEnergy(1, 0, false), 2);
        }
    }
}
