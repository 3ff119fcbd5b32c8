using System.Collections.Generic;
using Ixvirex.UI.Lobby.Store;
using Ixvirex.UI.Lobby.Store.Purchase;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    [Collection("NetworkManager")]
    public class StoreItemTests
    {
        static MallItemData.SellInfo Plan(int amount, int day, params object[] price)
        {
            return new MallItemData.SellInfo(new Dictionary<string, object> { { "amount", amount }, { "day", day }, { "price", new List<object>(price) } });
        }

        static StoreItemViewModel Load()
        {
            Data.Item.rawData["it1"] = new Data_Item { Id = "it1", ICON圖號 = "ic1" };
            var cell = new StoreItemCellViewData
            {
                ID = "it1", MallPK = "m9", Rank = 3,
                Sellinfos = new[] { Plan(1, -1, 50, -1), Plan(0, 1, -1, 10), Plan(10, 7, -1, 200) },
            };
            var model = new StoreItemViewModel();
            model.LoadData(null, cell);
            return model;
        }

        [Fact]
        public void EachSellPlanBecomesAnOptionAndTheChosenOneIsBought()
        {
            using (var server = new LobbyServer())
            try
            {
                ClientData.Instance.UserData.UpdateMoney(new List<int> { 100, 500 });
                var model = Load();

                Assert.Equal(2, model.CellDatas.Count);
                Assert.Equal(Currency.Diamond, model.CellDatas[0].CurrencyType);
                Assert.Equal(50, model.CellDatas[0].TotalPrice);
                Assert.Equal("-1", model.CellDatas[0].ValidDays);
                Assert.Equal(Currency.Gold, model.CellDatas[1].CurrencyType);
                Assert.Equal(10, model.CellDatas[1].Amount);
                Assert.Equal("pic/item/ic1", model.CellDatas[1].IconPath);

                model.SelectedIndex = 1;
                model.Buy();
                string buy = server.Next("mall_buy");
                Assert.Contains("\"idx\":\"m9\"", buy);
                Assert.Contains("\"money_type\":1", buy);
                Assert.Contains("\"price\":200", buy);
                Assert.Contains("\"item_num\":\"10\"", buy);
                Assert.Contains("\"item_livetime\":\"7\"", buy);
            }
            finally { Data.Item.rawData.Remove("it1"); }
        }

        [Fact]
        public void APlanThePlayerCannotAffordIsNotSent()
        {
            using (var server = new LobbyServer())
            try
            {
                ClientData.Instance.UserData.UpdateMoney(new List<int> { 10, 500 });
                var model = Load();
                model.SelectedIndex = 0;
                model.Buy();
                model.SelectedIndex = 1;
                model.Buy();
                Assert.Contains("\"price\":200", server.Next("mall_buy"));
            }
            finally { Data.Item.rawData.Remove("it1"); }
        }
    }
}
