using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>Battle items in a single-player stage: bought on the spot from the HUD, used, and paid at the end; a quick respawn.</summary>
    public class StageItemTests
    {

        /// <summary>The med packs (item 80025) in this player's record on the server.</summary>
        internal static int MedPacks(System.Text.Json.Nodes.JsonObject _me)
        {
            return _me["backpack"].AsObject().Where(kv => (string)kv.Value["item_id"] == ItemManager.MED_PACK_ID).Sum(kv => (int)kv.Value["item_num"]);
        }

        [Fact]
        public void AMedPackBoughtInTheStageIsPaidUsedAndLeavesTheBackpackAtTheEnd()
        {
            System.Text.Json.Nodes.JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                int diamonds = (int)me["user"]["money"][0];
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                var hud = Object.FindObjectOfType<GameItemUI>();
                var medButton = (UnityEngine.UI.Button)Field<object>(Field<object>(hud, "m_MedPackButton"), "mNormalButton");
                // none carried in: the med pack button offers one for diamonds, and the purchase goes to the server
                medButton.onClick.Invoke();
                ((UnityEngine.UI.Button)Field<object>(Field<object>(hud, "m_BuyCheck"), "m_BuyButton")).onClick.Invoke();
                LobbyWorld.RunUntil(() => ItemManager.Instance.MedKitNum == 1);
                Assert.Equal(diamonds - 10, ClientData.Instance.Diamond);
                Assert.Equal(diamonds - 10, (int)me["user"]["money"][0]);
                Assert.Equal(1, MedPacks(me));
                // used at once; the stage's end reports it used up
                medButton.onClick.Invoke();
                Assert.Equal(0, ItemManager.Instance.MedKitNum);
                ClientData.Instance.GameFinish = null;
                StageTimer.TimeModel.Reset(0.1f);
                LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
                Assert.Equal(0, MedPacks(me));
            });
        }

        [Fact]
        public void TheFoeBotShootsTheRoleDownAndAQuickRespawnIsPaidInDiamondsAtTheEnd()
        {
            System.Text.Json.Nodes.JsonObject record = null;
            InLobby(p => record = p, info =>
            {
                int diamonds = (int)record["user"]["money"][0];
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                int me = CharacterStatus.Instance.MinePlayerID;
                // the stage's foe bot shoots the role down
                LobbyWorld.RunUntil(() => CharacterStatus.Instance.IsPlayerAlive(me));
                LobbyWorld.RunUntil(() => !CharacterStatus.Instance.IsPlayerAlive(me), 30000);
                // the reborn panel offers coming back at once for diamonds (no respawn item carried)
                var reborn = Object.FindObjectOfType<WaitReborn>();
                LobbyWorld.RunUntil(() => ((CanvasGroup)Field<object>(reborn, "m_RootGroup")).interactable);
                ((UnityEngine.UI.Button)Field<object>(reborn, "m_ImmediatelyRebornBtn")).onClick.Invoke();
                LobbyWorld.RunUntil(() => CharacterStatus.Instance.IsPlayerAlive(me));
                ClientData.Instance.GameFinish = null;
                StageTimer.TimeModel.Reset(0.1f);
                LobbyWorld.RunUntil(() => ClientData.Instance.GameFinish != null, 20000);
                Assert.Equal(diamonds - Data.Pay_Ui["立即復活"].總價, (int)record["user"]["money"][0]);
            });
        }
    }
}
