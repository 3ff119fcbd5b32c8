using System;
using System.Linq;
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

        /// <summary>Leaves the engine as other tests find it: the host's scenes empty again, the last one unloaded, the connection closed.</summary>
        internal static void Leave()
        {
            foreach (string scene in new[] { "Launcher", "VersionVerify", "DataUpdate", "Lobby2", "LobbyTutorial", "GameLoading" })
                SceneTable.Register(scene, () => { });
            Application.LoadLevel("Switching");
            PlayerLoopDriver.Frame(Host.FrameTime);
            LobbyWorld.Leave();
        }

        internal static void Enter(int _stamina)
        {
            EnterWithHost();
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["stamina"][0] = _stamina);
            LobbyWorld.Request("get_player_initial_data");
        }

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
            RoleCellPanel role = null;
            Frames(() => (role = Array.Find(UnityEngine.Object.FindObjectsOfType<RoleCellPanel>(), c => c.active)) != null);
            Field<Button>(role, "m_ChooseChapterButton").onClick.Invoke();
            Assert.Equal(LobbyPage.SinglePlayChapter, Ixvirex.Lobby.Instance.currentPage);
            var detail = UnityEngine.Object.FindObjectOfType<ChapterDetailPanel>();
            object unlock = Field<object>(detail, "m_Unlock");
            Frames(() => ((CanvasGroup)unlock.GetType().GetField("Canvas").GetValue(unlock)).interactable);
            return detail;
        }

        /// <summary>The detail's play button: the stage's map scene up to its begin.</summary>
        internal static void Play(ChapterDetailPanel _detail)
        {
            object buttons = Field<object>(_detail, "m_Buttons");
            ((Button)buttons.GetType().GetField("闖關").GetValue(buttons)).onClick.Invoke();
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
        }

        [Fact]
        public void AStageIsPlayedFromTheChapterPage()
        {
            InLobby(p => { }, info =>
            {
                Play(ToChapter());
                Assert.Equal("mp_1002", Application.loadedLevelName);
            });
        }
    }
}
