/*
 * Spawns a lobby banner controller in the world LobbyWorld sets up for each test. It checks that
 * the controller's news_v2 request fills both ClientData.NewsV2 and the controller's own list.
 */
using System.Collections;
using Ixvirex.UI.Lobby.News;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The lobby's banners, asking for their list as they start.</summary>
    public class NewsTests : System.IDisposable
    {
        public NewsTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        static IList Field(object _o, string _name)
        {
            // Reads a private instance field by reflection as an IList; a missing field makes
            // GetValue throw on null.
            return (IList)_o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        [Fact]
        public void TheBannersShowTheServersCurrentNews()
        {
            // Created before the spawn because the controller sends its request as it starts.
            var banners = Client.WaitCommand("news_v2");
            var bar = UnityEngine.SceneTable.Spawn("Banners", typeof(LobbyBannerController)).GetComponent<LobbyBannerController>();
            try
            {
                LobbyWorld.RunUntil(() => banners.IsDone);
                Assert.Equal("1", Client.NewsV2[0].Id);
                Assert.Equal(1, Field(bar, "mAllData").Count);
            }
            finally
            {
                // Destroyed even when an assert fails, so the next test's scene holds no banner.
                UnityEngine.Object.Destroy(bar.gameObject);
            }
        }
    }
}
