using System.Collections.Generic;
using System.Text.Json.Nodes;
using JsonFx.Json;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Weapon exchange, levels, ranks, parameters, skills and time-limited weapons through the stand-in server (issue 12).</summary>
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

        static WeaponItem Gun { get { return (WeaponItem)Client.Backpack["1"]; } }

        [Fact]
        public void WeaponPiecesAreExchangedForTheWeapon()
        {
            ItemTests.Reload(p => p["backpack"]["2"]["item_num"] = 10);
            bool exchanged = false;
            System.Action onExchange = () => exchanged = true;
            Client.Event_OnWeaponExchange += onExchange;
            // as ExchangeWeaponModal sends it
            LobbyWorld.Request("weapon_exchange " + JsonTools.ToJson(new Ixvirex.UI.Lobby.ExchangeJsonData { item_id = "20001" }));
            Client.Event_OnWeaponExchange -= onExchange;

            Assert.True(exchanged);
            Assert.Equal(2, Client.GetWeaponsInBackpack().Count);
            Assert.Equal(0, Client.GetItemCountInBackpack("70001"));
        }

        [Fact]
        public void EnhancingSpendsMaterialsAndGoldForLevels()
        {
            // as MembersWeaponUpgradePanel sends it: two weapon parts of 50 experience into the gun
            LobbyWorld.Request("enhance {\"id\":\"1\",\"ability\":" + ObjectUtility.ToJsonString(new Dictionary<string, object> { { "2", 2 } }) + "}");

            Assert.Equal(2, Gun.Value.level);
            Assert.Equal(800, Client.UserData.Gold);
            Assert.Equal(1, Client.GetItemCountInBackpack("70001"));
        }

        [Fact]
        public void ARankUpTakesTheStarTablesPriceAndIsRefusedWhenTheGoldIsShort()
        {
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 500);
            LobbyWorld.Request("reinforce {\"id\":\"1\"}");
            Assert.Equal("貨幣不足。", LobbyWorld.HintText());
            Assert.Equal(0, Gun.Value.reinforce);
            Assert.Equal(3, Client.GetItemCountInBackpack("70001"));

            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 1000);
            var wallet = Client.WaitCommand("wallet");
            LobbyWorld.Request("reinforce {\"id\":\"1\"}");
            LobbyWorld.RunUntil(() => wallet.IsDone);
            Assert.Equal(1, Gun.Value.reinforce);
            Assert.Equal(1, Client.GetItemCountInBackpack("70001"));
            Assert.Equal(0, Client.UserData.Gold);
        }

        // as MembersWeaponParameterUpgradeConfirmDialog sends it
        static string Upgrade(string _parameter, bool _all)
        {
            return string.Format("upgrade {{\"id\":\"{0}\",\"ability\":\"{1}\"{2}}}", "1", WeaponItem.ConvertWeaponParamToFormat(_parameter), _all ? ",\"all\":\"1\"" : string.Empty);
        }

        [Fact]
        public void AParameterUpgradeTakesGoldAndPiecesUpToWhatThePlayerHas()
        {
            ItemTests.Reload(p => p["backpack"]["1"]["item_extra"]["level"] = 5);
            Assert.True(Gun.IsUpgradable());
            LobbyWorld.Request(Upgrade("傷害力", true));
            // level 1 to 2 for 200 gold and 2 pieces; the next takes 3 pieces, and one is left
            Assert.Equal(2, Gun.GetParameterLevel("傷害力"));
            Assert.Equal(800, Client.UserData.Gold);
            Assert.Equal(1, Client.GetItemCountInBackpack("70001"));

            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["user"]["money"][1] = 100);
            LobbyWorld.Request(Upgrade("傷害力", false));
            Assert.Equal("貨幣不足。", LobbyWorld.HintText());
            Assert.Equal(2, Gun.GetParameterLevel("傷害力"));
        }

        [Fact]
        public void ASkillUpgradePaidWithDiamondsTakesDiamonds()
        {
            int result = -1;
            UnityEngine.Events.UnityAction<int, string> onUpgrade = (r, e) => result = r;
            Client.Socket_UpgradeSkill += onUpgrade;
            // as MembersSkillUpgradeConfirmDialog sends it after the diamond button
            LobbyWorld.Request("upgrade_skill {\"role\":\"ace\",\"skill_id\":\"ace_2\",\"money_type\":\"diamond\"}");
            Client.Socket_UpgradeSkill -= onUpgrade;

            Assert.Equal(1, result);
            Assert.Equal(95, Client.UserData.Diamond);
            Assert.Equal(1000, Client.UserData.Gold);
        }

        [Fact]
        public void AnExpiredWeaponIsBoughtAgainForTheDaysOnOffer()
        {
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            ItemTests.Reload(p =>
            {
                JsonNode gun = p["backpack"]["1"];
                gun["left_type"] = 1;
                gun["ctime"] = now - 10 * 86400;
                gun["left_time"] = 86400;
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
            Assert.InRange(Gun.GetRemainTime(), 7 * 86400 - 60, 7 * 86400);
            Assert.Equal(700, Client.UserData.Gold);
        }
    }
}
