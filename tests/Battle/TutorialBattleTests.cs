using Ixvirex.Tests.Lobby;
using Ixvirex.Tutorials;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>The tutorial a new player is sent to after the login (its battle, then the tutorial lobby), through the client's own code and the stand-in server.</summary>
    public class TutorialBattleTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        [Fact]
        public void ANewPlayerRunsTheTutorialBattleAndTheLobbyTutorialToTheLobby()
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
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Game_Move_Tip);
            StageHudTests.Finger(new Vector2(200, 200), Vector2.up * 100, () => Step() == TutorialStep.Game_Dialogue_2);
            Skip(TutorialStep.Game_Dialogue_2);
            Ixvirex.UI.Lobby.Rename.NamedPanel naming = null;
            LobbyWorld.RunUntil(() => (naming = Object.FindObjectOfType<Ixvirex.UI.Lobby.Rename.NamedPanel>()) != null);
            object named = Field<object>(naming, "m_NamedHandler");
            var input = (UnityEngine.UI.InputField)Field<object>(named, "m_Input");
            LobbyWorld.RunUntil(() => input.text.Length > 0);
            string name = input.text;
            ((UnityEngine.UI.Button)Field<object>(named, "m_ConfirmButton")).onClick.Invoke();
            ((UnityEngine.UI.Button)Field<object>(named, "m_ConfirmButton")).onClick.Invoke();
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Game_Dialogue_3);
            Skip(TutorialStep.Game_Dialogue_3);

            // the end: the tutorial step saved on the server (the name set in the game tutorial), the player named, the tutorial lobby
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "LobbyTutorial" && ClientData.Instance.UserData.tutorial == (int)ServerTutorialStep.SetNameCompleted, 20000);
            Assert.Equal((int)ServerTutorialStep.SetNameCompleted, (int)LobbyWorld.Me["user"]["tutorial"]);
            Assert.Equal(name, (string)LobbyWorld.Me["user"]["name"]);
            Assert.Equal(name, ClientData.Instance.UserName);
            Assert.NotNull(Object.FindObjectOfType<LobbyTutorialMain>());

            // the lobby tutorial, each step through the button it points at: the daily login's reward dialog, the dialogues,
            // the mission menu button, the mission page's achievement, the achievement's button, the multiplayer page's
            // button; the members page completes the tutorial and its battle button starts a PvP match
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Lobby_DailyLogin);
            var reward = LobbyModal.Instance.DailyLoginRewardModal;
            LobbyWorld.RunUntil(() => reward.Event_Confirm != null, 20000);
            ((UnityEngine.UI.Button)Field<object>(reward, "m_ConfirmButton")).onClick.Invoke();
            Skip(TutorialStep.Lobby_Dialogue_1);
            Skip(TutorialStep.Lobby_Mission);
            var menu = (Ixvirex.Tutorials.Lobby.MenuButtonControl[])Field<object>(Page("MissionMenu").GetComponent<LobbyPageSettings>(), "m_ActivatedMainMenuButtons");
            Running();
            menu[0].ButtonTarget.GetComponent<UnityEngine.UI.ToggleEx>().isOn = true;
            Skip(TutorialStep.Lobby_Mission_Achievement);
            Running();
            Page("Mission").transform.Find("StepButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Skip(TutorialStep.Lobby_Mission_RedirectToMultiPlay);
            Running();
            Page("Achievement").transform.Find("StepButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Skip(TutorialStep.Lobby_MultiPlay_Members_Intro);
            Running();
            ((UnityEngine.UI.Button)Field<object>(Page("MultiPlay").GetComponent<Ixvirex.Tutorials.Lobby.MultiPlay>(), "m_Button")).onClick.Invoke();
            LobbyWorld.RunUntil(() => Step() == TutorialStep.Lobby_MultiPlay_Members_Back && Page("Members").activeSelf && TeamInfo.Instance.IsTeamCreated, 20000);
            // its battle button (the demo role chosen): the room alone is matched after its wait, the battle runs to the
            // server's final, the result's reward page leads to the lobby
            var battle = (UnityEngine.UI.Button)Field<object>(Page("Members").GetComponent<Ixvirex.Tutorials.Lobby.Members>(), "m_BattleButton");
            Assert.True(battle.interactable);
            battle.onClick.Invoke();
            MultiPlayTests.UntilBegin();
            Assert.Equal(GameMode.Assault, ClientData.Instance.GameRoom.GameMode);
            MultiPlayTests.TimeUp();
            ResultPanel panel = UIManager.Instance.ResultPanel;
            LobbyWorld.RunUntil(() => ((CanvasGroup)Field<object>(panel, "m_CanvasGroup")).interactable, 20000);
            ((UnityEngine.UI.Button)Field<object>(panel, "m_ConfirmButton")).onClick.Invoke();
            var back = (UnityEngine.UI.Button)Field<object>(Field<object>(Field<object>(panel, "m_RewardUI"), "m_Buttons"), "BackLobby");
            LobbyWorld.RunUntil(() => back.gameObject.activeSelf, 20000);
            back.onClick.Invoke();
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "Lobby2" && Ixvirex.Lobby.Instance != null && (int)LobbyWorld.Me["user"]["tutorial"] == (int)ServerTutorialStep.TutorialCompleted, 20000);

            // a second start: the player's data says the tutorial is done, the login's route goes straight to the lobby
            LobbyWorld.Request("get_player_initial_data");
            Assert.True(TutorialSwitch.IsTutorialCompleted());
            Application.LoadLevel("Switching");
            TutorialSwitch.Launch();
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "Lobby2");
        }

        /// <summary>Waits until the lobby tutorial's step after a dialogue waits for its button.</summary>
        private static void Running()
        {
            var tree = (BehaviorDesigner.Runtime.BehaviorTree)Field<object>(Object.FindObjectOfType<LobbyTutorialMain>(), "m_Behavior");
            LobbyWorld.RunUntil(() => !(bool)tree.GetVariable("IsCompleted").GetValue());
        }

        /// <summary>A page of the lobby tutorial's steps.</summary>
        private static GameObject Page(string _name)
        {
            return GameObject.Find("LobbyTutorial").transform.Find(_name).gameObject;
        }

        private static TutorialStep Step()
        {
            return (TutorialStep)PlayerPrefs.GetInt(PrefsKey.GetKeyWithAccount("playerpref_tutorial_step"), 0);
        }

        /// <summary>Presses the dialogue's skip button, once the step's dialogue plays, until it is over.</summary>
        private static void Skip(TutorialStep _dialogue)
        {
            UnityEngine.UI.Button skip = null;
            LobbyWorld.RunUntil(() => Step() == _dialogue && (skip = (UnityEngine.UI.Button)Field<object>(Object.FindObjectOfType<TinyDrama>(), "m_SkipBtn")).gameObject.activeSelf, 20000);
            LobbyWorld.RunUntil(() =>
            {
                skip.onClick.Invoke();
                return !skip.gameObject.activeSelf;
            }, 20000);
        }
    }
}
