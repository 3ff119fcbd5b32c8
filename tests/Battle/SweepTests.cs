using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>Sweeping a stage cleared with every medal, from the sweep panel through the stand-in server.</summary>
    public class SweepTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        /// <summary>The sweep tickets (item 80005) in this player's record on the server.</summary>
        static int Tickets()
        {
            return LobbyWorld.Me["backpack"].AsObject().Where(kv => (string)kv.Value["item_id"] == "80005").Sum(kv => (int)kv.Value["item_num"]);
        }

        [Fact]
        public void ASweepSpendsEnergyATicketAndAnAttemptAndPaysTheStage()
        {
            LobbyWorld.Enter();
            if (LobbyModal.Instance == null) Object.DontDestroyOnLoad(SceneTable.Spawn("LobbyModal", typeof(LobbyModal)));
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p =>
            {
                p["stage"]["ace"]["1"]["1"]["medal"] = 7;
                p["backpack"]["t1"] = new System.Text.Json.Nodes.JsonObject { ["item_type"] = new System.Text.Json.Nodes.JsonArray(2, 50), ["item_id"] = "80005", ["item_num"] = 2, ["ctime"] = 0, ["left_type"] = 0, ["left_time"] = 0 };
                return 0;
            });
            int tickets = Tickets();
            var stage = Data.Single_section_2.rawData.Values.First(s => s.關卡章 == 1 && s.關卡節 == 1);
            LobbyWorld.Request("get_player_initial_data");
            LobbyWorld.RunUntil(() => ClientData.Instance.Stages.GetStageData(stage).Medal == 7);
            // the sweep panel belongs to the lobby's chapter page
            Host.Setup();
            Application.LoadLevel("Lobby2");
            LobbyWorld.RunUntil(() => Ixvirex.Lobby.Instance != null);
            ClientData.Instance.GameSweep = null;
            var panel = SceneTable.Spawn("SweepPanel", typeof(SweepPanel)).GetComponent<SweepPanel>();
            panel.Show(stage);
            object buttons = panel.GetType().GetField("m_Buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(panel);
            ((UnityEngine.UI.Button)buttons.GetType().GetField("Once").GetValue(buttons)).onClick.Invoke();
            // the sweeping animation (art, not here) plays to its end
            System.Type sweepingType = typeof(SweepPanel).Assembly.GetType("Ixvirex.LobbyUI.SweepingUI");
            var sweeping = panel.GetComponentInChildren(sweepingType, true);
            var ani = (UnityEngine.UI.UltraAnim)sweepingType.GetField("m_SweepingAni", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sweeping);
            LobbyWorld.RunUntil(() => { ani.OnEnd.Invoke(ani, "play"); return ClientData.Instance.GameSweep != null; }, 20000);

            Assert.True(ClientData.Instance.GameSweep.IsSucceed);
            Assert.Equal(55, ClientData.Instance.UserData.stamina[0]);
            Assert.Equal(98, ClientData.Instance.Stages.GetStageData(stage).Times);
            Assert.Equal(tickets - 1 + ClientData.Instance.GameSweep.drop.Where(d => d.item_id == "80005").Sum(d => d.item_num), Tickets());
            Object.Destroy(panel.gameObject);
        }
    }
}
