using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player stage won from the chapter page: the foe bot shot down from the HUD, the time up, the server's reward shown and
    /// kept, back to the chapter page.</summary>
    public class StageWinTests
    {
        [Fact]
        public void AStageWonPaysItsRewardShowsItAndGoesBackToTheChapterPage()
        {
            JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                int gold = (int)me["user"]["money"][1], exp = (int)me["user"]["exp"];
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                // the target ahead, in the table and past its start-up protection: the fire button held down shoots it down, one
                // point to none
                LobbyWorld.RunUntil(() => CharacterStatus.Instance.IsPlayerAlive(5) && !CharacterStatus.Instance.IsInvincible(5));
                StageHudTests.Fire(() => !CharacterStatus.Instance.IsPlayerAlive(5), 20000);
                Assert.Equal(1, UIManager.Instance.ScoreUI.MyTeamScore);
                Assert.Equal(0, UIManager.Instance.ScoreUI.FoeScore);
                ClientData.Instance.GameFinish = null;
                StageTimer.TimeModel.Reset(0.1f);
                LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
                Assert.Equal(1, ClientData.Instance.GameFinish.victory);
                // the result panel shows the reward and waits for the player's confirm
                object result = Field<object>(Object.FindObjectOfType<SinglePlayUI>(), "m_Result");
                LobbyWorld.RunUntil(() => Field<CanvasGroup>(result, "m_RootCanvas").interactable);
                Assert.Equal("100", Field<UnityEngine.UI.Text>(Field<object>(result, "m_Texts"), "Money").text);
                Assert.Equal("20", Field<UnityEngine.UI.Text>(Field<object>(result, "m_Texts"), "Exp").text);
                Field<UnityEngine.UI.Button>(result, "m_ConfirmBtn").onClick.Invoke();
                LobbyWorld.RunUntil(() => Ixvirex.Lobby.Instance != null && Ixvirex.Lobby.Instance.currentPage == LobbyPage.SinglePlayChapter, 20000);
                Assert.Equal(gold + 100, (int)me["user"]["money"][1]);
                Assert.Equal(gold + 100, ClientData.Instance.UserData.money[1]);
                Assert.Equal(ClientData.Instance.UserData.exp, (int)me["user"]["exp"]);
                Assert.NotEqual(exp, ClientData.Instance.UserData.exp);
                Assert.Equal(1, ClientData.Instance.Stages.GetStageData(SinglePlayTests.Stage()).Medal & 1);
                Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
            });
        }
    }
}
