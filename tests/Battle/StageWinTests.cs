using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player stage won: the foe bot down, the time up, the server's reward shown and kept, back to the lobby.</summary>
    public class StageWinTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        static object Field(object _o, string _name)
        {
            return _o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        [Fact]
        public void AStageWonPaysItsRewardShowsItAndOpensTheNextSectionInTheLobby()
        {
            SinglePlayTests.Enter(60);
            int gold = (int)LobbyWorld.Me["user"]["money"][1], exp = (int)LobbyWorld.Me["user"]["exp"];
            Undead.StartCo(SinglePlayHelper.Create(SinglePlayTests.Stage()));
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
            // the target is in the table and past its start-up protection
            LobbyWorld.RunUntil(() => CharacterStatus.Instance.IsPlayerAlive(5) && !CharacterStatus.Instance.IsInvincible(5));
            // the player downs the stage's foe bot: one point to none
            CharacterStatus.Instance.DamagePlayer(5, 1, -CharacterStatus.Instance.GetPlayerEnergy(5, 0, true));
            Assert.Equal(1, UIManager.Instance.ScoreUI.MyTeamScore);
            Assert.Equal(0, UIManager.Instance.ScoreUI.FoeScore);
            ClientData.Instance.GameFinish = null;
            StageTimer.TimeModel.Reset(0.1f);
            LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
            Assert.Equal(1, ClientData.Instance.GameFinish.victory);
            // the result panel shows the reward and waits for the player's confirm
            object result = Field(Object.FindObjectOfType<SinglePlayUI>(), "m_Result");
            LobbyWorld.RunUntil(() => ((CanvasGroup)Field(result, "m_RootCanvas")).interactable);
            Assert.Equal("100", ((UnityEngine.UI.Text)Field(Field(result, "m_Texts"), "Money")).text);
            Assert.Equal("20", ((UnityEngine.UI.Text)Field(Field(result, "m_Texts"), "Exp")).text);
            ((UnityEngine.UI.Button)Field(result, "m_ConfirmBtn")).onClick.Invoke();
            LobbyWorld.RunUntil(() => Application.loadedLevelName == "Lobby2", 20000);
            Assert.Equal(gold + 100, (int)LobbyWorld.Me["user"]["money"][1]);
            Assert.Equal(gold + 100, ClientData.Instance.UserData.money[1]);
            Assert.Equal(ClientData.Instance.UserData.exp, (int)LobbyWorld.Me["user"]["exp"]);
            Assert.NotEqual(exp, ClientData.Instance.UserData.exp);
            Assert.Equal(1, ClientData.Instance.Stages.GetStageData(SinglePlayTests.Stage()).Medal & 1);
            Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
        }
    }
}
