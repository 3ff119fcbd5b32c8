using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;
using Xunit;

namespace Ixvirex.Tests.PartA
{
    [Collection("NetworkManager")]
    public class StartAndDataTests
    {
        static readonly string[] Tables =
        {
            "account_rank", "attendance", "ballistic", "character_skill", "character_rank", "item", "luckybag", "mall",
            "material", "mission", "single_section_1", "single_section_2", "weapon_level", "buff", "character",
            "character_ai", "monster", "monster_skill", "drop_item", "pay_ui", "capsule_type", "star",
            "character_skill_tree", "character_skin", "iap", "rank_reward", "Direct_Purchase",
        };

        public StartAndDataTests()
        {
            PartAWorld.Start();
            AssetMan.SetFolder(new[] { "http://bundle.example/b" }, false, "an", "v1", false);
        }

        [Fact]
        public void ConfigIsReadFromTheParamReply()
        {
            PartAWorld.Serve("/gunsrushm/param.php", "{\"bundle\":[\"http://bundle.example/b\"],\"icon\":[\"http://icon.example/i\"],"
                + "\"mapList\":[\"mp_1002\"],\"testServer\":\"http://list.example/servers\",\"crcCheck\":0,"
                + "\"bundle_mapping\":[{\"ver\":\"1.1\",\"bundle\":\"v11\"},{\"ver\":\"1.0\",\"bundle\":\"v10\"}],"
                + "\"exerciseMap\":{\"8\":[\"mp_2001\",\"mp_2002\"]}}");
            Param.GetParam();
            PartAWorld.RunUntil(() => Param.Data.testServer == "http://list.example/servers");

            Assert.Equal(new[] { "http://icon.example/i" }, Param.Data.icon);
            Assert.Equal(new[] { "mp_1002" }, Param.Data.mapList);
            Assert.False(Param.Data.crcCheck);
            Assert.Equal(new List<string> { "mp_2001", "mp_2002" }, Param.Data.AvailableMaps[GameMode.Occupy]);
        }

        [Fact]
        public void BundleFolderIsTheFirstMappingNotNewerThanTheApp()
        {
            var data = new Param.DataClass
            {
                bundle_mapping = new[]
                {
                    new Param.DataClass.Bundle_Mapping { ver = "1.1", bundle = "v11" },
                    new Param.DataClass.Bundle_Mapping { ver = "1.0", bundle = "v10" },
                },
            };
            Assert.Equal("v11", data.GetBundleVersion("1.2.0"));
            Assert.Equal("v10", data.GetBundleVersion("1.0.7"));
            Assert.Equal(string.Empty, data.GetBundleVersion("0.9.1"));
            Assert.Equal(string.Empty, data.GetBundleVersion("1.1"));
        }

        [Fact]
        public void VersionReplyGivesCodeAndUpdateLinks()
        {
            var info = new VersionVerify.VerifyInfo();
            info.FromJson(JsonReader.Deserialize<List<object>>(
                "[2,{\"googleplay\":\"market://x\",\"apk\":\"http://a/x.apk\",\"title\":\"T\",\"message\":\"M\",\"version\":\"1.2.0\",\"url\":\"\"}]"));
            Assert.Equal(2, info.Code);
            Assert.Equal("market://x", info.GooglePlayUrl);
            Assert.Equal("http://a/x.apk", info.ApkUrl);
            Assert.Equal("1.2.0", info.Version);

            var bare = new VersionVerify.VerifyInfo();
            bare.FromJson(JsonReader.Deserialize<List<object>>("[1]"));
            Assert.Equal(1, bare.Code);
            Assert.Null(bare.ApkUrl);
        }

        [Fact]
        public void TablesLoadFromTheirBundles()
        {
            foreach (string table in Tables)
            {
                string row = table == "item" ? "{\"Id\":\"1001\",\"名稱\":\"Pistol\",\"品級\":3,\"道具類別\":11}"
                    : table == "single_section_2" ? "{\"Id\":\"1\",\"誰的關卡\":\"ace\",\"關卡章\":1,\"關卡節\":1,\"限制使用技能RawData\":\"3,x,7\"}"
                    : "{\"Id\":\"1\"}";
                string bundle = "{\"" + table + "\":{\"Content\":[" + row + "]}}";
                PartAWorld.Serve("/b/an/v1/data/" + table + ".gs", bundle);
                PartAWorld.Serve("/b/an/v1/data/" + table.ToLowerInvariant() + ".gs", bundle);
            }
            Data.Load();
            PartAWorld.RunUntil(() => Data.HasFailures || Data.DirectPurchase.rawData.Count > 0, 30000);

            Assert.False(Data.HasFailures);
            Assert.Equal("Pistol", Data.Item["1001"].名稱);
            Assert.Equal(3, Data.Item["1001"].品級);
            Assert.True(Data.Gacha.rawData.ContainsKey("1"));
            Assert.Equal(new List<int> { 3, 7 }, Data.Single_section_2["1"].限制使用技能);
        }

        [Fact]
        public void LocalizationAnswersKeysAndFallsBack()
        {
            PartAWorld.Serve("/b/an/v1/lang/lang_en_us.gs",
                "{\"lang_en_us\":{\"languageCode\":\"en_us\",\"data\":[{\"key\":\"介面文字/訊息\",\"value\":\"Message\"},{\"key\":\"小提示/{0}\",\"value\":\"x\"},{\"key\":\"小提示/3\",\"value\":\"Tip three\"}]}}");
            Localization.Set("en_us");
            PartAWorld.RunUntil(() => Localization.CurrentLanguage == "en_us");

            Assert.False(Localization.HasFailures);
            Assert.Equal("Message", Localization.Get("介面文字/訊息"));
            Assert.Equal("Tip three", Localization.GetFormat("小提示/{0}", 3));
            Assert.Equal("fallback", Localization.Get("介面文字/沒有", "fallback"));
        }
    }
}
