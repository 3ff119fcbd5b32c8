using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>Battle items in a single-player stage: bought on the spot from the HUD, used, and paid at the end.</summary>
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
    }
}
