using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player stage played out from the chapter page: the foe bot shoots the role down (the death camera on
    /// its ragdoll) and a quick respawn is bought (the role protected for a while), then the bot is shot down from the HUD each
    /// time it is up until the time is up; the server's reward shown and kept, the respawn paid, back to the chapter page.</summary>
    public class StageWinTests
    {
        [Fact]
        public void AStageWonPaysItsRewardShowsItAndGoesBackToTheChapterPage()
        {
            JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                int gold = (int)me["user"]["money"][1], exp = (int)me["user"]["exp"], diamonds = (int)me["user"]["money"][0];
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                CharacterStatus status = CharacterStatus.Instance;
                int mine = status.MinePlayerID;
                // the stage's foe bot shoots the role down
                LobbyWorld.RunUntil(() => status.IsPlayerAlive(mine));
                LobbyWorld.RunUntil(() => !status.IsPlayerAlive(mine), 30000);
                // the death camera turns toward the role's ragdoll
                Transform body = status.GetRagDollLookPt(mine), view = CameraControlManager.Instance.CachedTrans;
                Assert.Equal(CameraType.Death, CameraControlManager.Instance.CameraType);
                LobbyWorld.RunUntil(() => Vector3.Angle(view.forward, body.position - view.position) < 1f);
                // the reborn panel offers coming back at once for diamonds (no respawn item carried)
                var reborn = Object.FindObjectOfType<WaitReborn>();
                LobbyWorld.RunUntil(() => ((CanvasGroup)Field<object>(reborn, "m_RootGroup")).interactable);
                ((UnityEngine.UI.Button)Field<object>(reborn, "m_ImmediatelyRebornBtn")).onClick.Invoke();
                LobbyWorld.RunUntil(() => status.IsPlayerAlive(mine));
                // the role comes back protected for 4 s, played in the host's frames, the stage's clock counting down as long
                float back = Time.time, full = status.GetPlayerEnergy(mine, CharacterStatus.PlayerStatus.EnergyType.HP), left = StageTimer.TimeModel.Time;
                for (var until = System.DateTime.UtcNow.AddSeconds(30); status.IsInvincible(mine) && System.DateTime.UtcNow < until; ) PlayerLoopDriver.Frame(Host.FrameTime);
                Assert.InRange(Time.time - back, 4f - Host.FrameTime, 4f + 2 * Host.FrameTime);
                Assert.InRange(left - StageTimer.TimeModel.Time, Time.time - back - 2 * Host.FrameTime, Time.time - back + 2 * Host.FrameTime);
                // the bot's fire harms it only once the buff is over
                LobbyWorld.RunUntil(() => status.GetPlayerEnergy(mine, CharacterStatus.PlayerStatus.EnergyType.HP) < full, 30000);
                Assert.InRange(Time.time - back, 4f, 30f);
                // the bot shot down from the HUD each time it is up, the camera dragged onto it, until the stage's time is up
                ClientData.Instance.GameFinish = null;
                System.Func<bool> over = () => ClientData.Instance.GameFinish != null, lull = () => over() || !status.IsPlayerAlive(mine) || !status.IsPlayerAlive(5);
                while (!over())
                {
                    LobbyWorld.RunUntil(() => over() || status.IsPlayerAlive(mine) && status.IsPlayerAlive(5) && !status.IsInvincible(5), 40000);
                    StageHudTests.Aim(5, lull);
                    StageHudTests.Fire(() => lull() || !AttackManager.Instance.IsAimEnemy, 20000);
                }
                // the server's result: a win, the role's downing counted for the foe
                Assert.Equal(1, ClientData.Instance.GameFinish.victory);
                Assert.InRange(UIManager.Instance.ScoreUI.FoeScore, 1, UIManager.Instance.ScoreUI.MyTeamScore - 1);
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
                Assert.Equal(diamonds - Data.Pay_Ui["立即復活"].總價, (int)me["user"]["money"][0]);
            });
        }
    }
}
