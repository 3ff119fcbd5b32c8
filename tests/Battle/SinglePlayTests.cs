using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player chapter stage from the lobby, through the client's own code and the stand-in server.</summary>
    public class SinglePlayTests : System.IDisposable
    {
        public void Dispose()
        {
            Leave();
        }

        static object Field(object _o, string _name)
        {
            return _o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        internal static Data_Single_Section_2 Stage()
        {
            return Data.Single_section_2.rawData.Values.First(s => s.關卡章 == 1 && s.關卡節 == 1);
        }

        /// <summary>Logs in (LobbyWorld) with the host's scene table set up and the lobby's modal holder, as the start leaves them.</summary>
        internal static void EnterWithHost()
        {
            LobbyWorld.Enter();
            Host.Setup();
            if (LobbyModal.Instance == null) Object.DontDestroyOnLoad(SceneTable.Spawn("LobbyModal", typeof(LobbyModal)));
        }

        /// <summary>The lobby with the stage's chapter page: logged in, the server's record as given, the player's data loaded.</summary>
        internal static void Enter(int _stamina)
        {
            EnterWithHost();
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["stamina"][0] = _stamina);
            LobbyWorld.Request("get_player_initial_data");
        }

        /// <summary>Leaves the engine as other tests find it: the host's scenes empty again, the last one unloaded, the connection closed.</summary>
        internal static void Leave()
        {
            foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                SceneTable.Register(scene, () => { });
            Application.LoadLevel("Switching");
            PlayerLoopDriver.Frame(Host.FrameTime);
            LobbyWorld.Leave();
        }

        [Fact]
        public void AStageIsRefusedWithoutTheEnergyAndNoRoomIsAskedFor()
        {
            Enter(0);
            bool asked = false;
            ClientData.Instance.Socket_TeamCreate += d => asked = true;
            object buttons = Field(HintPanel.Instance, "m_Buttons");
            var topUp = (UnityEngine.UI.Button)Field(buttons, "前往儲值");
            topUp.gameObject.SetActive(false);
            Undead.StartCo(SinglePlayHelper.Create(Stage()));
            // too little energy: the pop-up offers buying energy, and once closed no room is asked for
            LobbyWorld.RunUntil(() => topUp.gameObject.activeSelf);
            ((UnityEngine.UI.Button)Field(buttons, "確認")).onClick.Invoke();
            for (int i = 0; i < 20; i++) PlayerLoopDriver.Frame(0.02f);
            Assert.False(asked);
            Assert.Equal(0, (int)LobbyWorld.Me["user"]["stamina"][0]);
        }

        [Fact]
        public void AStageIsPlayedInItsMapSceneFinishedAndPaidThenTheLobbyOpens()
        {
            Enter(60);
            Undead.StartCo(SinglePlayHelper.Create(Stage()));
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
            Assert.Equal("mp_1002", Application.loadedLevelName);
            Assert.IsType<SinglePlay>(Object.FindObjectOfType<SinglePlay>());
            ClientData.Instance.GameFinish = null;
            StageTimer.TimeModel.Reset(0.1f);
            // time is up with no score: the stage is lost, the failed panel waits for the player's choice
            LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
            Assert.Equal(0, ClientData.Instance.GameFinish.victory);
            var failed = Object.FindObjectOfType<SinglePlayFailedUI>();
            LobbyWorld.RunUntil(() => ((CanvasGroup)Field(failed, "m_RootCanvas")).interactable);
            ((UnityEngine.UI.Button)Field(Field(failed, "m_Buttons"), "Confirm")).onClick.Invoke();
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "Lobby2", 20000);
            Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
            Assert.Equal(98, ClientData.Instance.Stages.GetStageData(Stage()).Times);
        }
    }
}
