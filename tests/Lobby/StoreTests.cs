/*
 * Buys through the store's view model, and sends the purchase, gacha, stamina, weapon and card
 * commands in the JSON forms the store pages build. It then checks ClientData's events, balances
 * and backpack. Each test gets a fresh world through the constructor and Dispose. The asserted
 * numbers rest on its starting balances of 1000 gold and 100 diamonds, as the purchases below
 * trace. Server state is changed through Server.Players.Change before a request to set up
 * shortfalls and records.
 */
using System.Linq;
using Ixvirex.UI.Lobby.Store;
using Ixvirex.UI.Lobby.Store.Purchase;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Store, gacha, items, currency, weapons and skins through the stand-in server.</summary>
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
            // Copies a mall entry into the cell data a store cell would hold, so Buy takes the
            // same view-model path as a tap; LoadData gets null as its first argument.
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
            // The first entry for 80005 across all mall categories.
            MallItemData item = Client.MallItems.Values.SelectMany(l => l).First(m => m.ItemId == "80005");
            int price = -1;
            System.Action<int> onBought = p => price = p;
            Client.Event_OnCoinMallBuySuccess += onBought;
            StoreItem(item).Buy();
            LobbyWorld.RunUntil(() => price >= 0);
            Client.Event_OnCoinMallBuySuccess -= onBought;

            // Its price is 100 gold, so 1000 becomes 900 and exactly one 80005 lands in the
            // backpack.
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

            // After the failure the client still shows 1000, and the hint carries the server's
            // error text.
            Assert.Equal(1000, Client.UserData.Gold);
            Assert.Equal("金幣不足。", LobbyWorld.HintText());
        }

        [Fact]
        public void GachaDrawTakesTheSlotsPriceAndAddsTheDrawnItem()
        {
            // The first slot of the first group; its currency and group name form the draw
            // request.
            GachaData.GatchaSlot slot = Client.GatchaInfo.AllGachaGroups[0].GachaSlotList[0];
            bool? ok = null;
            var drawn = new System.Collections.Generic.List<string>();
            UnityEngine.Events.UnityAction<bool, System.Collections.Generic.List<string>> onDraw = (r, items) => { ok = r; drawn = items; };
            Client.Event_DrawGasha += onDraw;
            // as GatchaGroupCell.DrawOneGacha sends it
            var draw = new Ixvirex.UI.Lobby.Store.Gatcha.GachaDrawData { times = 1, money_type = (int)slot.Currency, slot = slot.GroupName };
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("play_gasha " + JsonTools.ToJson(draw));
            LobbyWorld.RunUntil(() => ok != null);
            Client.Event_DrawGasha -= onDraw;

            Assert.True(ok);
            Assert.Single(drawn);
            Assert.True(Client.GetItemCountInBackpack(drawn[0]) > 0);
            // Either balance may have paid, depending on the slot's currency, so the assert only
            // asks that one dropped below its start.
            Assert.True(Client.UserData.Diamond < 100 || Client.UserData.Gold < 1000);
        }

        [Fact]
        public void GroceriesAreBoughtAtTheTablesPrice()
        {
            // as BuyItemModal sends it: two of the diamond-priced item
            LobbyWorld.Request("buy_grocery {\"item_id\":\"80006\",\"money_type\":0,\"amount\":2,\"price\":10}");
            // 2 × 10 diamonds from 100 leaves 80, and both units stack in a single backpack entry.
            Assert.Equal(80, Client.UserData.Diamond);
            Assert.Equal(2, Client.Backpack[Client.FindItemInBackpack("80006")[0]].Count);
        }

        [Fact]
        public void StaminaIsBoughtWithDiamonds()
        {
            // The ask is sent before the buy; 10 diamonds from 100 leaves 90, and stamina[0]
            // reaches 120.
            LobbyWorld.Request("buy_stamina_ask");
            LobbyWorld.Request("buy_stamina");
            Assert.Equal(90, Client.UserData.Diamond);
            Assert.Equal(120, Client.UserData.stamina[0]);
        }

        [Fact]
        public void AWeaponLockIsSetOnTheServer()
        {
            // as MembersWeaponDetailPanel's lock button sends it (the page keeps that button hidden)
            LobbyWorld.Request("trigger_weapon_lock {\"id\":\"1\"}");
            // locked becomes 1 on the client's copy of weapon 1.
            Assert.Equal(1, ((WeaponItem)Client.Backpack["1"]).Value.locked);
        }

        [Fact]
        public void ATimedWeaponIsRenewedAtAnOfferedPrice()
        {
            var offers = new System.Collections.Generic.List<RenewWeaponData.WeaponBuyInfo>();
            bool renewed = false;
            UnityEngine.Events.UnityAction<bool, string, System.Collections.Generic.List<RenewWeaponData.WeaponBuyInfo>> onInfo = (r, e, list) => offers = list;
            UnityEngine.Events.UnityAction<bool, string> onRenew = (r, e) => renewed = r;
            Client.Socket_RenewWeaponInfo += onInfo;
            Client.Socket_RenewWeapon += onRenew;
            // as MembersWeaponBuyPanel asks for the offers, then buys the chosen one
            LobbyWorld.Request("weapon_cbuy_info " + MiniJSON.Encode(new System.Collections.Hashtable { { "id", "1" } }));
            // offers must have been filled by the info request before this read; the buy repeats
            // the chosen offer's currency, price and expiry.
            var offer = offers[0];
            LobbyWorld.Request("weapon_cbuy " + MiniJSON.Encode(new System.Collections.Hashtable
                { { "id", "1" }, { "money_type", (int)offer.Currency }, { "price", offer.Price }, { "time_limit", offer.ExpiryDate } }));
            Client.Socket_RenewWeaponInfo -= onInfo;
            Client.Socket_RenewWeapon -= onRenew;

            Assert.True(renewed);
            // The first offer has ExpiryDate -1, and its price comes off the 1000 gold.
            Assert.Equal(-1, offer.ExpiryDate);
            Assert.Equal(1000 - offer.Price, Client.UserData.Gold);
        }

        [Fact]
        public void MonthlyCardComesFromTheServersRecord()
        {
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["vipcard"] = new System.Text.Json.Nodes.JsonObject
                { ["card"] = "110002", ["product_id"] = "month", ["until_time"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400 });
            SVipCard card = null;
            System.Action<SVipCard> onCard = c => card = c;
            Client.Socket_VipCard += onCard;
            LobbyWorld.Request("vip_card");
            Client.Socket_VipCard -= onCard;

            Assert.Equal("110002", card.card);
            Assert.True(Client.UserData.HasVipCard);
        }
    }
}
