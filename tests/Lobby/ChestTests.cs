/*
 * Drives the lobby's free chest, the information panel and the rating prompt against the server
 * run by LobbyWorld. LobbyWorld.Enter and Leave give each test a fresh lobby. Private UI fields
 * are read by reflection through Field. Each step that sends a command follows the same order:
 * register Client.WaitCommand, act, then pump LobbyWorld.RunUntil until that reply has been
 * handled.
 */
using System.Reflection;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Information;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The free chest, the lobby's information panel and the rating prompt through the stand-in server.</summary>
    public class ChestTests : System.IDisposable
    {
        public ChestTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        /// <summary>
        /// Looks up a non-public instance field by name on the object's runtime type and casts its
        /// value to T. A misspelt name makes GetField return null and the call throw. A wrong T
        /// fails the cast.
        /// </summary>
        static T Field<T>(object _o, string _name)
        {
            return (T)_o.GetType().GetField(_name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_o);
        }

        [Fact]
        public void FreeChestIsTakenOnceItsTimeHasComeThenWaitsItsCooldown()
        {
            MallItemData chest = StoreModel.GetAvailableFreeChest();
            Assert.Equal("90002", chest.ItemId);
            // The claim message is built while the chest is still available so it can be replayed
            // later, after the real claim has started the cooldown.
            string early = "mall_buy " + JsonTools.ToJson(new Ixvirex.UI.Lobby.Store.StoreBuyDataJson { idx = chest.Id, item_id = chest.ItemId, item_num = "1", price = 0, money_type = -1, item_livetime = "-1" });

            // The wait is registered before GetFreeChest sends its command, so the reply it is
            // waiting for cannot arrive before it.
            var wait = Client.WaitCommand("mall_buy");
            StoreModel.GetFreeChest();
            LobbyWorld.RunUntil(() => wait.IsDone);
            Assert.Equal(1, Client.GetItemCountInBackpack("90002"));
            Assert.InRange(Client.FreeChestCD["90002"] - Client.NowUnixTime, 14000, 14401);  // the client knows the server's clock to the second
            // Once claimed, the chest is no longer offered until its cooldown ends.
            Assert.Null(StoreModel.GetAvailableFreeChest());

            // a claim before the cooldown has passed (as a page still showing the chest as ready would send) is refused
            bool refused = false;
            System.Action onFailed = () => refused = true;
            // The handler is attached only around the replayed request, so any failure it records
            // comes from that request.
            Client.Event_OnMallBuyFailed += onFailed;
            LobbyWorld.Request(early);
            Client.Event_OnMallBuyFailed -= onFailed;
            // refused is checked as soon as Request returns, so the test relies on Request coming
            // back only after the reply is handled.
            Assert.True(refused);
            Assert.Equal(1, Client.GetItemCountInBackpack("90002"));
        }

        [Fact]
        public void InformationPanelShowsThePlayersStateAndItsFreeChestButtonTakesTheChest()
        {
            GameObject go = SceneTable.Spawn("InformationManager", typeof(InformationManager));
            var info = go.GetComponent<InformationManager>();
            // The panel's m_RankGroupTextures array gets six entries before its first frame runs.
            PlaceholderFill.FillArray(info, "m_RankGroupTextures", 6);
            try
            {
                // The status text stays empty until the panel has run and shown the chest's state.
                LobbyWorld.RunUntil(() => Field<Text>(info, "m_FreeChestStatusText").text.Length > 0);
                // An unranked player's rank text ends in "---".
                Assert.EndsWith("---", Field<Text>(info, "m_MyRank").text); // not ranked yet
                Assert.Equal("每日登入獎勵", Field<Text>(info, "m_DailyLoginRewardTitle").text);
                Text status = Field<Text>(info, "m_FreeChestStatusText");
                Assert.Equal("點擊至商城領取!", status.text);

                var wait = Client.WaitCommand("mall_buy");
                Field<Button>(info, "m_FreeChestButton").onClick.Invoke();
                LobbyWorld.RunUntil(() => wait.IsDone);
                LobbyWorld.RunUntil(() => status.text != "點擊至商城領取!");
                Assert.Equal(1, Client.GetItemCountInBackpack("90002"));
                // After the claim the status turns orange (1, 180/255, 0), the colour it uses
                // while counting down the cooldown.
                Assert.Equal(new Color(1f, 180 / 255f, 0f), status.color); // counting down
            }
            finally
            {
                // Object.Destroy takes effect at the end of a frame. Unity's overloaded == makes
                // info compare equal to null once it is gone, and the wait uses that so the next
                // test never meets the panel.
                Object.Destroy(go);
                LobbyWorld.RunUntil(() => info == null);
            }
        }

        [Fact]
        public void AWonStageAsksForARatingUntilThePlayerRates()
        {
            // The team is created for mode 4, chapter 1, section 1. The finish then reports a 1 to
            // 0 score with no deaths and 100 hp kept, a won stage that is followed by
            // evaluation_notify.
            LobbyWorld.Request("team_create {\"mode\":4,\"role\":\"ace\",\"chapter\":1,\"section\":1}");
            var notify = Client.WaitCommand("evaluation_notify");
            LobbyWorld.Request("game_finish {\"mode\":4,\"score\":[1,0],\"gameStatus\":{\"death_count\":0,\"hp_keeping\":100}}");
            LobbyWorld.RunUntil(() => notify.IsDone);
            Assert.True(Client.NeedShowRatingDialog);

            // the rating dialog's positive button (the device's dialog calls back through RatingHelper)
            object listener = typeof(RatingHelper).GetField("Listener", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Field<System.Delegate>(listener, "ButtonClicked").DynamicInvoke(-1);
            Assert.False(Client.NeedShowRatingDialog);
            // The server records the rating by setting the player's evaluated value to 1.
            LobbyWorld.RunUntil(() => (int?)LobbyWorld.Me["evaluated"] == 1);

            LobbyWorld.Request("team_create {\"mode\":4,\"role\":\"ace\",\"chapter\":1,\"section\":1}");
            LobbyWorld.Request("game_finish {\"mode\":4,\"score\":[1,0],\"gameStatus\":{\"death_count\":0,\"hp_keeping\":100}}");
            LobbyWorld.Request("wallet"); // replies come in order: a prompt would have come before this
            // With evaluated at 1, a second won stage leaves the flag false.
            Assert.False(Client.NeedShowRatingDialog);
        }
    }
}
