using System.Linq;
using Ixvirex.UI.Lobby.HeadIconUpload;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The head icon upload over HTTP and the location for nearby players (issue 13).</summary>
    public class ProfileTests : System.IDisposable
    {
        public ProfileTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        [Fact]
        public void AnUploadedHeadIconBecomesThePlayersMugshot()
        {
            bool? done = null;
            var uploader = new IconUploader { Event_Completed = () => done = true, Event_Failed = () => done = false };
            uploader.Upload(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 }); // as HeadIconUploadModal sends the converted picture
            LobbyWorld.RunUntil(() => done != null);

            Assert.True(done);
            string url = (string)LobbyWorld.Me["user"]["mugshot"]["url"];
            Assert.Equal(url, Client.UserData.mugshot.url);
            Assert.Equal(1, (int)LobbyWorld.Me["user"]["mugshot"]["customized"]);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 }, new System.Net.Http.HttpClient().GetByteArrayAsync(url).GetAwaiter().GetResult());
        }

        [Fact]
        public void ReportedLocationsFindThePlayersNearby()
        {
            // as the lobby reports the device's location
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("update_location " + JsonTools.ToJson(new CUpdateLocation { location = new[] { 121.5f, 25.0f } }));
            using (var near = new Peer("Lark5"))
            using (var far = new Peer("Tern6"))
            {
                near.Send("update_location {\"location\":[121.501,25.0]}");
                far.Send("update_location {\"location\":[-0.12,51.5]}");
                LobbyWorld.RunUntil(() => LobbyWorld.Me["location"] != null && LobbyWorld.Server.Players.ByName("Tern6")["location"] != null);

                SNearbyFriends nearby = null;
                System.Action<SNearbyFriends> onNearby = n => nearby = n;
                Client.Socket_NearbyFriends += onNearby;
                Client.WriteSocket("nearby_friends"); // as the team invite page's nearby tab asks
                LobbyWorld.RunUntil(() => nearby != null);
                Client.Socket_NearbyFriends -= onNearby;

                FriendData lark = nearby.friend.Single();
                Assert.Equal("Lark5", lark.Name);
                Assert.InRange(lark.Distance, 90, 110);
            }
        }
    }
}
