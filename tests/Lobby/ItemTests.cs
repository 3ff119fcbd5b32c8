using System.Collections.Generic;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby;
using JsonFx.Json;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Chests, lucky bags, vouchers, skin exchange and the payment ends through the stand-in server (issue 12).</summary>
    public class ItemTests : System.IDisposable
    {
        public ItemTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        /// <summary>Changes this player's record on the server, then loads it again as the lobby does after a reconnect.</summary>
        internal static void Reload(System.Action<JsonObject> _change)
        {
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => { _change(p); return 0; });
            LobbyWorld.Request("get_player_initial_data");
        }

        /// <summary>A backpack entry as the server keeps it.</summary>
        internal static JsonObject Entry(int _type, string _value, string _itemId, int _count)
        {
            return new JsonObject { ["item_type"] = new JsonArray(_type, _value), ["item_id"] = _itemId, ["item_num"] = _count, ["ctime"] = 0, ["left_type"] = 0, ["left_time"] = 0 };
        }

        [Fact]
        public void ALuckyBagIsOpenedIntoItsContent()
        {
            Reload(p => p["backpack"]["3"] = Entry(5, "90001", "90001", 1));
            string chest = null;
            List<IRewardItem> rewards = null;
            System.Action<string, List<IRewardItem>> onOpened = (c, r) => { chest = c; rewards = r; };
            Client.Event_ShowChestRewards += onOpened;
            // as LuckyBagPanel sends it
            LobbyWorld.Request("use_item " + JsonTools.ToJson(new Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag.LuckyBagData { id = "3" }));
            Client.Event_ShowChestRewards -= onOpened;

            Assert.Equal("90001", chest);
            Assert.Equal("80005", rewards[0].Id);
            Assert.Equal(0, Client.GetItemCountInBackpack("90001"));
            Assert.Equal(1, Client.GetItemCountInBackpack("80005"));
        }

        [Fact]
        public void SkinPiecesBecomeTheRolesSkin()
        {
            Reload(p => p["backpack"]["3"] = Entry(6, "002", "60002", 5));
            bool exchanged = false;
            System.Action onExchange = () => exchanged = true;
            Client.Event_OnSkinExchange += onExchange;
            // as SkinExchangePanel sends it
            LobbyWorld.Request("skin_exchange " + JsonTools.ToJson(new Ixvirex.UI.Lobby.Warehouse.Exchange.SkinBuyData { role = "ace", skin = "002" }));
            Client.Event_OnSkinExchange -= onExchange;

            Assert.True(exchanged);
            Assert.True(Client.Roles["ace"].HasSkin("002"));
            Assert.Equal("001", Client.Roles["ace"].Skin);
            Assert.Equal(0, Client.GetItemCountInBackpack("60002"));
        }

        [Fact]
        public void PaymentEndsAreRefusedUnderTheirOwnNames()
        {
            string receipt = null;
            UnityEngine.Events.UnityAction<string> onConsume = r => receipt = r;
            Client.Socket_IAppBillConsume += onConsume;
            // as GoogleIabDialog hands on the store's purchase, then as the web payment's end is reported
            LobbyWorld.Request("iapp_bill_consume [[\"data\"],[\"signature\"]]");
            LobbyWorld.Request("finish_bill [\"send_back\"]");
            Client.Socket_IAppBillConsume -= onConsume;

            Assert.Equal(string.Empty, receipt);
            Assert.Equal("操作失敗。", LobbyWorld.HintText());
            Assert.Equal(100, Client.UserData.Diamond);
        }
    }
}
