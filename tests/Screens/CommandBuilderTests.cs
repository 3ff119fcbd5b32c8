using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Guild;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    [Collection("NetworkManager")]
    public class CommandBuilderTests
    {
        [Fact]
        public void FriendCommandsReachTheServerWithTheirJsonBodies()
        {
            using (var server = new LobbyServer())
            {
                FriendUtility.AddFriendByUID("u42");
                Assert.Equal("invite_friend {\"fuid\":\"u42\"}", server.Next("invite_friend"));
                FriendUtility.GetFriendList(true);
                Assert.Equal("get_friend_list", server.Next("get_friend_list"));
            }
        }

        [Fact]
        public void NamesTypedByThePlayerAreEscapedInsideTheJson()
        {
            using (var server = new LobbyServer())
            {
                FriendUtility.AddFriendByName("a\"b\\c");
                Assert.Equal("invite_friend_by_name {\"fname\":\"a\\\"b\\\\c\"}", server.Next("invite_friend_by_name"));
                GuildUtility.SearchGuild("x\"y");
                Assert.Equal("guild_search {\"name\":\"x\\\"y\"}", server.Next("guild_search"));
            }
        }

        [Fact]
        public void GuildCommandsCarryTheirFieldsAsTheServerReadsThem()
        {
            using (var server = new LobbyServer())
            {
                GuildUtility.GuildJob("f7", 2);
                Assert.Equal("guild_job {\"fuid\":\"f7\", \"job\":\"2\"}", server.Next("guild_job"));
                GuildUtility.GuildCreate("Wolves", new[] { "i1", "i2" }, "hi", "join", 1, 0);
                string create = server.Next("guild_create");
                Assert.Contains("\"name\":\"Wolves\"", create);
                Assert.Contains("\"apply_for\":1", create);
                Assert.Contains("\"member_invite\":0", create);
                GuildUtility.GuildApplyList("g1");
                Assert.Equal("guild_apply_list", server.Next("guild_apply_list"));
            }
        }
    }
}
