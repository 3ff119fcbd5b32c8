using System;
using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>Sweeping a stage cleared with every medal, from the chapter page's sweep panel through the stand-in server.</summary>
    public class SweepTests
    {
        [Fact]
        public void ASweepSpendsEnergyATicketAndAnAttemptPaysTheStageAndShowsItsRewards()
        {
            JsonObject me = null;
            Func<int> tickets = () => me["backpack"].AsObject().Where(kv => (string)kv.Value["item_id"] == "80005").Sum(kv => (int)kv.Value["item_num"]);
            InLobby(p =>
            {
                me = p;
                SinglePlayTests.SetStage(p, 7, 99);
                p["backpack"]["t1"] = new JsonObject { ["item_type"] = new JsonArray(2, 50), ["item_id"] = "80005", ["item_num"] = 2, ["ctime"] = 0, ["left_type"] = 0, ["left_time"] = 0 };
            }, info =>
            {
                int before = tickets();
                ClientData.Instance.GameSweep = null;
                // the detail's sweep button opens the sweep panel; its one-run button plays the sweeping and asks the server
                SinglePlayTests.DetailButton(SinglePlayTests.ToChapter(), "掃蕩").onClick.Invoke();
                var panel = UnityEngine.Object.FindObjectOfType<SweepPanel>();
                Frames(() => Field<CanvasGroup>(panel, "m_CanvasGroup").interactable);
                Field<Button>(Field<object>(panel, "m_Buttons"), "Once").onClick.Invoke();
                LobbyWorld.RunUntil(() => ClientData.Instance.GameSweep != null, 20000);
                Assert.True(ClientData.Instance.GameSweep.IsSucceed);
                // the run's reward row shows the stage's experience and gold
                Component rewards = Field<Component>(panel, "m_RewardUI"), row = null;
                LobbyWorld.RunUntil(() => (row = rewards.GetComponentsInChildren(Field<Component>(rewards, "m_RewardSetSample").GetType()).FirstOrDefault()) != null);
                object texts = Field<object>(row, "m_Texts");
                Assert.Equal("20", Field<Text>(texts, "Exp").text);
                Assert.Equal("100", Field<Text>(texts, "Money").text);
                Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
                Assert.Equal(98, ClientData.Instance.Stages.GetStageData(SinglePlayTests.Stage()).Times);
                Assert.Equal(before - 1 + ClientData.Instance.GameSweep.drop.Where(d => d.item_id == "80005").Sum(d => d.item_num), tickets());
                // leaving the chapter page (the main menu's mission toggle) while the run's rewards show closes the panel too
                Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_MissionToggle").isOn = true;
                Assert.Equal(LobbyPage.Mission, Ixvirex.Lobby.Instance.currentPage);
                Assert.False(Field<CanvasGroup>(panel, "m_CanvasGroup").interactable);
            });
        }
    }
}
