/*
 * Sends the weapon commands the weapon panels build, then checks weapon 1 in the client's backpack
 * along with gold and the count of item 70001. Each test gets a fresh world through the
 * constructor and Dispose. Some tests first change the server record to set up short gold, or an
 * expired, time-limited gun with a mall offer. Gun re-reads the backpack on every access, so each
 * assert sees the latest update.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using JsonFx.Json;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Weapon exchange, levels, ranks, parameters, skills and time-limited weapons through the stand-in server.</summary>
    public class WeaponTests : System.IDisposable
    {
        public WeaponTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        /// <summary>
        /// Casts backpack entry 1 to WeaponItem on each access, so it throws if that entry holds
        /// another kind of item.
        /// </summary>
        static WeaponItem Gun { get { return (WeaponItem)Client.Backpack["1"]; } }

        [Fact]
        public void EnhancingSpendsMaterialsAndGoldForLevels()
        {
            // as MembersWeaponUpgradePanel sends it: two weapon parts of 50 experience into the gun
            LobbyWorld.Request("enhance {\"id\":\"1\",\"ability\":" + ObjectUtility.ToJsonString(new Dictionary<string, object> { { "2", 2 } }) + "}");

            // The two parts take the gun to level 2 for 200 of the 1000 gold, and one 70001 is
            // left.
            Assert.Equal(2, Gun.Value.level);
            Assert.Equal(800, Client.UserData.Gold);
            Assert.Equal(1, Client.GetItemCountInBackpack("70001"));
        }

        [Fact]
        public void ARankUpTakesTheStarTablesPriceAndIsRefusedWhenTheGoldIsShort()
        {
            // With 500 gold the rank-up is refused with the gold shortage hint; the rank stays 0
            // and the three 70001 stay.
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 500);
            LobbyWorld.Request("reinforce {\"id\":\"1\"}");
            Assert.Equal("金幣不足。", LobbyWorld.HintText());
            Assert.Equal(0, Gun.Value.reinforce);
            Assert.Equal(3, Client.GetItemCountInBackpack("70001"));

            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 1000);
            // At 1000 gold the wallet update is awaited; the rank-up then costs all 1000 gold and
            // two 70001, leaving 0 gold and one 70001.
            var wallet = Client.WaitCommand("wallet");
            LobbyWorld.Request("reinforce {\"id\":\"1\"}");
            LobbyWorld.RunUntil(() => wallet.IsDone);
            Assert.Equal(1, Gun.Value.reinforce);
            Assert.Equal(1, Client.GetItemCountInBackpack("70001"));
            Assert.Equal(0, Client.UserData.Gold);
        }

        [Fact]
        public void AnExpiredWeaponIsBoughtAgainForTheDaysOnOffer()
        {
            // now is read once, so ctime and left_time describe a gun bought ten days ago that was
            // to last one day, and is therefore expired.
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            ItemTests.Reload(p =>
            {
                JsonNode gun = p["backpack"]["1"];
                gun["left_type"] = 1;
                gun["ctime"] = now - 10 * 86400;
                gun["left_time"] = 86400;
                // Mall category 1 gets entry 2, selling item 20001 for 7 days at price [0, 300,
                // 0].
                p["mall"]["1"]["2"] = new JsonObject { ["item_id"] = "20001", ["tag"] = "", ["free_time"] = 0, ["remain"] = 0,
                    ["sell"] = new JsonArray(new JsonObject { ["amount"] = 1, ["day"] = 7, ["price"] = new JsonArray(0, 300, 0) }) };
            });
            Assert.True(Gun.IsExpired());
            var offers = new List<RenewWeaponData.WeaponBuyInfo>();
            UnityEngine.Events.UnityAction<bool, string, List<RenewWeaponData.WeaponBuyInfo>> onInfo = (r, e, list) => offers = list;
            Client.Socket_RenewWeaponInfo += onInfo;
            // as MembersWeaponBuyPanel asks for the offers, then buys the one chosen
            LobbyWorld.Request("weapon_cbuy_info " + MiniJSON.Encode(new System.Collections.Hashtable { { "id", "1" } }));
            Client.Socket_RenewWeaponInfo -= onInfo;
            var offer = offers[0];
            LobbyWorld.Request("weapon_cbuy " + MiniJSON.Encode(new System.Collections.Hashtable
                { { "id", "1" }, { "money_type", (int)offer.Currency }, { "price", offer.Price }, { "time_limit", offer.ExpiryDate } }));

            Assert.Equal(7, offer.ExpiryDate);
            Assert.False(Gun.IsExpired());
            // The renewed gun has 7 days left, within a minute's slack, and 300 of the 1000 gold
            // is spent, leaving 700.
            Assert.InRange(Gun.GetRemainTime(), 7 * 86400 - 60, 7 * 86400);
            Assert.Equal(700, Client.UserData.Gold);
        }
    }
}
