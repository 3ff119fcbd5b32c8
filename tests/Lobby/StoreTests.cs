using System.Linq;
using Ixvirex.UI.Lobby.Store;
using Ixvirex.UI.Lobby.Store.Purchase;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Store, gacha, items, currency, weapons and skins through the stand-in server (issue 12).</summary>
    public class StoreTests : System.IDisposable
    {
        public StoreTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        static StoreItemViewModel StoreItem(MallItemData _item)
        {
            var model = new StoreItemViewModel();
            model.LoadData(null, new StoreItemCellViewData
            {
                MallPK = _item.Id, Detail = _item.Detail, ID = _item.ItemId, Tag = _item.Tag,
                Category = (StoreCategory)_item.Category, Sellinfos = _item.Sells.ToArray(),
            });
            return model;
        }

        [Fact]
        public void MallBuyTakesTheGoldAndFillsTheBackpack()
        {
            MallItemData item = Client.MallItems.Values.SelectMany(l => l).First(m => m.ItemId == "80005");
            int price = -1;
            System.Action<int> onBought = p => price = p;
            Client.Event_OnCoinMallBuySuccess += onBought;
            StoreItem(item).Buy();
            LobbyWorld.RunUntil(() => price >= 0);
            Client.Event_OnCoinMallBuySuccess -= onBought;

            Assert.Equal(100, price);
            Assert.Equal(900, Client.UserData.Gold);
            Assert.Contains(Client.Backpack.Values, i => i.Id == "80005" && i.Count == 1);
        }

        [Fact]
        public void PurchaseWithTooLittleMoneyShowsTheServersError()
        {
            // the gold was spent elsewhere: the client still shows 1000, the server has 50
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 50);
            MallItemData item = Client.MallItems.Values.SelectMany(l => l).First(m => m.ItemId == "80005");
            bool failed = false;
            System.Action onFailed = () => failed = true;
            Client.Event_OnMallBuyFailed += onFailed;
            StoreItem(item).Buy();
            LobbyWorld.RunUntil(() => failed);
            Client.Event_OnMallBuyFailed -= onFailed;

            Assert.Equal(1000, Client.UserData.Gold);
            Assert.Equal("貨幣不足。", LobbyWorld.HintText());
        }
    }
}
