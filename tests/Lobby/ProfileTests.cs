/*
 * Sends locations for the player and two peers, then asks for nearby friends. It checks that only
 * the close peer comes back, at a distance in range.
 */
using System.Linq;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The location for nearby players.</summary>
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
        public void ReportedLocationsFindThePlayersNearby()
        {
            // as the lobby reports the device's location
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("update_location " + JsonTools.ToJson(new CUpdateLocation { location = new[] { 121.5f, 25.0f } }));
            // Each peer is disposed at the end of the block.
            using (var near = new Peer("Lark5"))
            using (var far = new Peer("Tern6"))
            {
                near.Send("update_location {\"location\":[121.501,25.0]}");
                far.Send("update_location {\"location\":[-0.12,51.5]}");
                // Waits until the server has stored both the player's location and the far peer's.
                LobbyWorld.RunUntil(() => LobbyWorld.Me["location"] != null && LobbyWorld.Server.Players.ByName("Tern6")["location"] != null);

                SNearbyFriends nearby = null;
                System.Action<SNearbyFriends> onNearby = n => nearby = n;
                Client.Socket_NearbyFriends += onNearby;
                Client.WriteSocket("nearby_friends"); // as the team invite page's nearby tab asks
                LobbyWorld.RunUntil(() => nearby != null);
                Client.Socket_NearbyFriends -= onNearby;

                FriendData lark = nearby.friend.Single();
                Assert.Equal("Lark5", lark.Name);
                // The range 90 to 110 fits roughly 101 metres: a thousandth of a degree of
                // longitude at latitude 25 is about 111 km × 0.001 × cos 25°.
                Assert.InRange(lark.Distance, 90, 110);
            }
        }
    }
}
