using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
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
        public void ANewPlayerWithNoNameRunsTheTutorialBattleToItsEndAndLandsInTheTutorialLobby()
        {
            LobbyWorld.Enter();
            Host.Setup();
            if (!AudioMixerManager.IsExists) AudioMixerManager.Init();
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

            // the tutorial's steps: its opening dialogue, the move tip (the role moves), the second dialogue, the naming
            // panel (the first name of the server's random list, confirmed twice), the closing dialogue
            Skip(TutorialStep.Game_Dialogue_1);
            Transform role = CharacterStatus.Instance.GetPlayerObj(CharacterStatus.Instance.MinePlayerID).transform;
            role.position += new Vector3(0, 0, 2);
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Game_Dialogue_2);
            Skip(TutorialStep.Game_Dialogue_2);
            Ixvirex.UI.Lobby.Rename.NamedPanel naming = null;
            LobbyWorld.RunUntil(() => (naming = Object.FindObjectOfType<Ixvirex.UI.Lobby.Rename.NamedPanel>()) != null);
            object named = Field(naming, "m_NamedHandler");
            var input = (UnityEngine.UI.InputField)Field(named, "m_Input");
            LobbyWorld.RunUntil(() => input.text.Length > 0);
            string name = input.text;
            ((UnityEngine.UI.Button)Field(named, "m_ConfirmButton")).onClick.Invoke();
            ((UnityEngine.UI.Button)Field(named, "m_ConfirmButton")).onClick.Invoke();
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Game_Dialogue_3);
            Skip(TutorialStep.Game_Dialogue_3);

            // the end: the tutorial step saved on the server (the name set in the game tutorial), the player named, the tutorial lobby
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "LobbyTutorial" && ClientData.Instance.UserData.tutorial == (int)ServerTutorialStep.SetNameCompleted, 20000);
            Assert.Equal((int)ServerTutorialStep.SetNameCompleted, (int)LobbyWorld.Me["user"]["tutorial"]);
            Assert.Equal(name, (string)LobbyWorld.Me["user"]["name"]);
            Assert.Equal(name, ClientData.Instance.UserName);
            Assert.NotNull(Object.FindObjectOfType<LobbyTutorialMain>());
        }

        private static TutorialStep Step()
        {
            return (TutorialStep)PlayerPrefs.GetInt(PrefsKey.GetKeyWithAccount("playerpref_tutorial_step"), 0);
        }

        /// <summary>Presses the dialogue's skip button until the next step begins or the tutorial is over.</summary>
        private static void Skip(TutorialStep _dialogue)
        {
            var drama = Object.FindObjectOfType<TinyDrama>();
            var skip = (UnityEngine.UI.Button)Field(drama, "m_SkipBtn");
            LobbyWorld.RunUntil(() => Step() == _dialogue);
            LobbyWorld.RunUntil(() =>
            {
                skip.onClick.Invoke();
                return Step() != _dialogue || Object.FindObjectOfType<GameTutorialMain>() == null;
            }, 20000);
        }

        private static object Field(object _o, string _name)
        {
            return _o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }
    }
}
