using System;
using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby.Mission;
using Ixvirex.UI.Lobby.Mission.DailyMission;
using Ixvirex.Tests.Lobby;
using Ixvirex.UI.Lobby.Battle;
using Ixvirex.UI.Lobby.ChapterSelect;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player chapter stage from the lobby the start opens: the game toggle, the mode page, a role's chapter page.</summary>
    public class SinglePlayTests
    {
        /// <summary>Logs in (LobbyWorld) with the host's scene table set up and the lobby's modal holder, as the start leaves them.</summary>
        internal static void EnterWithHost()
        {
            LobbyWorld.Enter();
            Host.Setup();
            if (LobbyModal.Instance == null) UnityEngine.Object.DontDestroyOnLoad(SceneTable.Spawn("LobbyModal", typeof(LobbyModal)));
        }

        /// <summary>Leaves the engine as other tests find it: the host's scenes empty again, the last one unloaded, the connection
        /// closed, the kept modals gone (a lobby the start opens builds its own).</summary>
        internal static void Leave()
        {
            foreach (LobbyModal kept in UnityEngine.Object.FindObjectsOfType<LobbyModal>()) UnityEngine.Object.DestroyImmediate(kept.gameObject);
            foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                SceneTable.Register(scene, () => { });
            Application.LoadLevel("Switching");
            PlayerLoopDriver.Frame(Host.FrameTime);
            LobbyWorld.Leave();
        }

        /// <summary>A field of a script or of its data objects (public or not).</summary>
        internal static Data_Single_Section_2 Stage()
        {
            return Data.Single_section_2.rawData.Values.First(s => s.關卡章 == 1 && s.關卡節 == 1);
        }

        /// <summary>The main menu's game toggle, the mode page's single-player button, the first role's chapter button: the
        /// chapter page with the stage's detail shown.</summary>
        internal static ChapterDetailPanel ToChapter()
        {
            Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_GameToggle").isOn = true;
            Assert.Equal(LobbyPage.GameMode, Ixvirex.Lobby.Instance.currentPage);
            Field<Button>(UnityEngine.Object.FindObjectOfType<GameModePanel>(), "m_SinglePlayButton").onClick.Invoke();
            Assert.Equal(LobbyPage.SinglePlayRole, Ixvirex.Lobby.Instance.currentPage);
            RoleCellPanel role = Cell<RoleCellPanel>(c => c.dataIndex == 0); // the first role's, ace
            Field<Button>(role, "m_ChooseChapterButton").onClick.Invoke();
            Assert.Equal(LobbyPage.SinglePlayChapter, Ixvirex.Lobby.Instance.currentPage);
            var detail = UnityEngine.Object.FindObjectOfType<ChapterDetailPanel>();
            Frames(() => Field<CanvasGroup>(Field<object>(detail, "m_Unlock"), "Canvas").interactable);
            return detail;
        }

        /// <summary>A button of the chapter detail's (闖關 play, 掃蕩 sweep).</summary>
        internal static Button DetailButton(ChapterDetailPanel _detail, string _name)
        {
            return Field<Button>(Field<object>(_detail, "m_Buttons"), _name);
        }

        /// <summary>The detail's play button: the stage's map scene up to its begin.</summary>
        internal static void Play(ChapterDetailPanel _detail)
        {
            DetailButton(_detail, "闖關").onClick.Invoke();
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
        }

        /// <summary>The stage's record on the server (its medals and attempts left) as given.</summary>
        internal static void SetStage(JsonObject _player, int _medal, int _times)
        {
            _player["stage"]["ace"]["1"]["1"] = new JsonObject { ["medal"] = _medal, ["times"] = _times };
        }

        [Fact]
        public void AStageLostGoesBackToTheChapterPageAndTheDailyBattleMissionsRewardIsTaken()
        {
            InLobby(p => { }, info =>
            {
                Play(ToChapter());
                Assert.Equal("mp_1002", Application.loadedLevelName);
                Assert.IsType<SinglePlay>(UnityEngine.Object.FindObjectOfType<SinglePlay>());
                // time is up with no score: the stage is lost, the failed panel's confirm goes back to the chapter page
                ClientData.Instance.GameFinish = null;
                StageTimer.TimeModel.Reset(0.1f);
                LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
                Assert.Equal(0, ClientData.Instance.GameFinish.victory);
                var failed = UnityEngine.Object.FindObjectOfType<SinglePlayFailedUI>();
                LobbyWorld.RunUntil(() => Field<CanvasGroup>(failed, "m_RootCanvas").interactable);
                Field<Button>(Field<object>(failed, "m_Buttons"), "Confirm").onClick.Invoke();
                LobbyWorld.RunUntil(() => Ixvirex.Lobby.Instance != null && Ixvirex.Lobby.Instance.currentPage == LobbyPage.SinglePlayChapter, 20000);
                Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
                Assert.Equal(98, ClientData.Instance.Stages.GetStageData(Stage()).Times);
                // the daily mission of one battle is done: its reward is taken from the mission list
                Assert.Equal(MissionState.Complete, ClientData.Instance.Missions["1"].State);
                Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_MissionToggle").isOn = true;
                Field<Button>(UnityEngine.Object.FindObjectOfType<MissionPanel>(), "m_DailyMissionButton").onClick.Invoke();
                MissionListCellView cell = Cell<MissionListCellView>();
                var wait = ClientData.Instance.WaitCommand("get_mission_reward");
                Field<Button>(cell, "m_Button").onClick.Invoke();
                Frames(() => wait.IsDone);
                Assert.Equal(MissionState.GotReward, ClientData.Instance.Missions["1"].State);
            });
        }

        [Theory]
        [InlineData("闖關", 0, 0, 99, 0, "E0047", "體力不足。")]
        [InlineData("闖關", 60, 0, 0, 0, "E0082", "今天的挑戰次數已用完。")]
        [InlineData("掃蕩", 60, 7, 99, 0, "E0088", "掃蕩券不足。")]
        [InlineData("掃蕩", 60, 1, 99, 2, "E0087", "取得這一關的全部勳章才能掃蕩。")]
        public void ARefusedStageOrSweepShowsItsDialogAndAsksTheServerNothing(string _button, int _stamina, int _medal, int _times, int _tickets, string _error, string _text)
        {
            InLobby(p =>
            {
                p["user"]["stamina"][0] = _stamina;
                SetStage(p, _medal, _times);
                p["backpack"]["t1"] = new JsonObject { ["item_type"] = new JsonArray(2, 50), ["item_id"] = "80005", ["item_num"] = _tickets, ["ctime"] = 0, ["left_type"] = 0, ["left_time"] = 0 };
            }, info =>
            {
                bool asked = false;
                ClientData.Instance.GameSweep = null;
                ClientData.Instance.Socket_TeamCreate += d => asked = true;
                var detail = ToChapter();
                DetailButton(detail, _button).onClick.Invoke();
                // a sweep past its medal check opens the sweep panel, whose one-run button checks the rest
                var sweep = UnityEngine.Object.FindObjectOfType<SweepPanel>();
                Frames(() => Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable || Field<CanvasGroup>(sweep, "m_CanvasGroup").interactable);
                if (!Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable)
                {
                    Field<Button>(Field<object>(sweep, "m_Buttons"), "Once").onClick.Invoke();
                }
                Frames(() => LobbyWorld.HintText() == ErrorHandler.GetMessage(_error));
                Assert.Equal(_text, LobbyWorld.HintText());
                Field<Button>(Field<object>(HintPanel.Instance, "m_Buttons"), "確認").onClick.Invoke();
                for (int i = 0; i < 20; i++) PlayerLoopDriver.Frame(Host.FrameTime);
                Assert.False(asked);
                Assert.Null(ClientData.Instance.GameSweep);
            });
        }
    }
}
