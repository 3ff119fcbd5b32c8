using System.Collections.Generic;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby;
using JsonFx.Json;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The payment ends through the stand-in server; the record helpers the lobby tests share.</summary>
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
            Assert.Equal("這個要求未被接受。", LobbyWorld.HintText());
            Assert.Equal(100, Client.UserData.Diamond);
        }
    }
}
