/*
 * Checks the launch-time data: the parsed param reply in Param.Data, the bundle folder picked from
 * bundle_mapping, the version-check reply, the loaded data tables and localization. xUnit builds a
 * new instance for every test, so the constructor's LaunchWorld.Start and Dispose's
 * LaunchWorld.Leave run around each one. The asynchronous tests start a request and then pump
 * LaunchWorld.RunUntil until a condition on shared static state holds. Only after that do they
 * read the results.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Ixvirex;
using Xunit;

namespace Ixvirex.Tests.Launch
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel. That matters here because
    /// Param.Data, Data and Localization are static and shared.
    /// </summary>
    [Collection("NetworkManager")]
    public class StartAndDataTests : System.IDisposable
    {
        public StartAndDataTests()
        {
            LaunchWorld.Start();
        }

        public void Dispose()
        {
            LaunchWorld.Leave();
        }

        [Fact]
        public void ConfigIsReadFromTheParamReply()
        {
            // The reply is registered before Param.GetParam so the request finds it. The
            // assertions below show how it is read: crcCheck 0 becomes false, and exerciseMap's
            // key "8" becomes the map list for GameMode.Occupy.
            LaunchWorld.Serve("/param.php", "{\"bundle\":[\"http://bundle.example/b\"],\"icon\":[\"http://icon.example/i\"],"
                + "\"mapList\":[\"mp_1002\"],\"testServer\":\"http://list.example/servers\",\"crcCheck\":0,"
                + "\"bundle_mapping\":[{\"ver\":\"1.1\",\"bundle\":\"v11\"},{\"ver\":\"1.0\",\"bundle\":\"v10\"}],"
                + "\"exerciseMap\":{\"8\":[\"mp_2001\",\"mp_2002\"]}}");
            Param.GetParam();
            // testServer is the value the wait watches as its sign that the reply has been
            // applied.
            LaunchWorld.RunUntil(() => Param.Data.testServer == "http://list.example/servers");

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
            // The mappings are tried in order, 1.1 then 1.0. An app at 1.2.0 is not older than
            // 1.1, so the result is v11.
            Assert.Equal("v11", data.GetBundleVersion("1.2.0"));
            // 1.0.7 is older than 1.1 but not older than 1.0, so the first mapping passes and the
            // second, v10, is chosen.
            Assert.Equal("v10", data.GetBundleVersion("1.0.7"));
            // 0.9.1 is older than both mappings, so nothing matches and the result is an empty
            // string.
            Assert.Equal(string.Empty, data.GetBundleVersion("0.9.1"));
            // The two-part "1.1" also gets an empty string, even though it reads the same as the
            // first mapping's ver.
            Assert.Equal(string.Empty, data.GetBundleVersion("1.1"));
        }

        [Fact]
        public void VersionReplyGivesCodeAndUpdateLinks()
        {
            var info = new VersionVerify.VerifyInfo();
            // The reply is a JSON array: the code comes first, followed by an optional object with
            // the update links, the texts and the version.
            info.FromJson(JsonReader.Deserialize<List<object>>(
                "[2,{\"googleplay\":\"market://x\",\"apk\":\"http://a/x.apk\",\"title\":\"T\",\"message\":\"M\",\"version\":\"1.2.0\",\"url\":\"\"}]"));
            Assert.Equal(2, info.Code);
            Assert.Equal("market://x", info.GooglePlayUrl);
            Assert.Equal("http://a/x.apk", info.ApkUrl);
            Assert.Equal("1.2.0", info.Version);

            var bare = new VersionVerify.VerifyInfo();
            // A reply holding only the code is accepted and leaves the links null.
            bare.FromJson(JsonReader.Deserialize<List<object>>("[1]"));
            Assert.Equal(1, bare.Code);
            Assert.Null(bare.ApkUrl);
        }

        [Fact]
        public void TablesLoadFromTheirBundles()
        {
            Data.Load();
            // Waits until a failure is flagged or DirectPurchase has rows. The first assertion
            // then shows which of the two ended the wait.
            LaunchWorld.RunUntil(() => Data.HasFailures || Data.DirectPurchase.rawData.Count > 0, 30000);

            Assert.False(Data.HasFailures);
            Assert.Equal("ar_01", Data.Item["20001"].名稱);
            Assert.Equal(1, Data.Item["20001"].品級);
            // An entry that restricts no skills yields an empty collection, not null.
            Assert.Empty(Data.Single_section_2["1001"].限制使用技能);
            Assert.NotEmpty(Data.Gacha.rawData);
        }

        [Fact]
        public void LocalizationAnswersKeysAndFallsBack()
        {
            Localization.Set("en_us");
            // Setting the language completes later; CurrentLanguage changes only once its strings
            // are in.
            LaunchWorld.RunUntil(() => Localization.CurrentLanguage == "en_us");

            Assert.False(Localization.HasFailures);
            Assert.Equal("Daily missions give rewards.", Localization.Get("小提示/001"));
            // The key is itself a format string: 2 under {0:000} gives "002", the tip after 001.
            Assert.Equal("Upgrading a weapon raises its fire power.", Localization.GetFormat("小提示/{0:000}", 2));
            // A key with no entry returns the default given as the second argument.
            Assert.Equal("fallback", Localization.Get("介面文字/沒有", "fallback"));
        }
    }
}
