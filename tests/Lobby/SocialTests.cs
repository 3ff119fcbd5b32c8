/*
 * Checks friend invites, chat, random names and invite codes against the server LobbyWorld
 * provides, in a fresh world for each test. The constructor enters that world and Dispose leaves
 * it, and xUnit builds and disposes one instance per test. Each test subscribes a handler to a
 * ClientData socket event, sends a request, runs until the handler has fired, and unsubscribes
 * afterwards, in finally where asserts could throw first. Server-side effects are read from the
 * other player's JSON record or from the client's user data.
 */
using Ixvirex.UI.Lobby;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Friends, leaderboard and profile through the stand-in server.</summary>
    public class SocialTests : System.IDisposable
    {
        public SocialTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        [Fact]
        public void InviteByNameReachesTheOtherPlayerAndAnUnknownNameIsRefused()
        {
            // other is that player's server record, so its relations can be read back.
            var other = LobbyWorld.OtherPlayer("Hawk7");
            int status = -1;
            UnityEngine.Events.UnityAction<int, string> onInvite = (s, e) => status = s;
            Client.Socket_InviteFriend += onInvite;
            try
            {
                var wait = Client.WaitCommand("invite_friend_by_name");
                FriendUtility.AddFriendByName("Hawk7");
                LobbyWorld.RunUntil(() => wait.IsDone);
                // The callback's first argument is kept: the named player gives 1 and the unknown
                // name gives 0.
                Assert.Equal(1, status);
                Assert.Equal(0, (int)other["relations"][Client.UserData.fuid]); // invited by this player

                wait = Client.WaitCommand("invite_friend_by_name");
                FriendUtility.AddFriendByName("nobody");
                LobbyWorld.RunUntil(() => wait.IsDone);
                Assert.Equal(0, status);
            }
            finally
            {
                Client.Socket_InviteFriend -= onInvite;
            }
        }

        static T Field<T>(object _o, string _name)
        {
            // Reads a private instance field by reflection; with a wrong name GetField returns
            // null and the call throws a NullReferenceException.
            return (T)_o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        [Fact]
        public void ChatLineComesBackToThePublicChannelAndABlankLineCannotBeSent()
        {
            // The chat is spawned on its own for this test and destroyed in finally.
            var chat = UnityEngine.SceneTable.Spawn("Chat", typeof(Ixvirex.UI.Lobby.Chat.ChatProgressor)).GetComponent<Ixvirex.UI.Lobby.Chat.ChatProgressor>();
            var input = Field<UnityEngine.UI.InputField>(chat, "m_Input");
            var send = Field<UnityEngine.UI.Button>(chat, "m_SendButton");
            string talker = null, said = null;
            UnityEngine.Events.UnityAction<string, string> onTalk = (t, m) => { talker = t; said = m; };
            Client.Socket_Talk += onTalk;
            try
            {
                // Plain spaces around an ideographic space (U+3000) count as blank, so the send
                // button stays disabled.
                input.text = " \u3000 ";
                Assert.False(send.interactable);

                input.text = "hello all";
                Assert.True(send.interactable);
                send.onClick.Invoke();
                LobbyWorld.RunUntil(() => said != null);
                Assert.Equal("hello all", said);
                Assert.Equal(Client.UserName, talker);
                // Sending also clears the input.
                Assert.Equal(string.Empty, input.text);
            }
            finally
            {
                Client.Socket_Talk -= onTalk;
                UnityEngine.Object.Destroy(chat.gameObject);
            }
        }

        [Fact]
        public void RandomNamesComeInThrees()
        {
            System.Collections.Generic.List<string> names = null;
            UnityEngine.Events.UnityAction<System.Collections.Generic.List<string>> onNames = l => names = l;
            Client.Socket_RandomName += onNames;
            // names is read right after unsubscribing, so the test relies on Request finishing the
            // round trip before it returns.
            LobbyWorld.Request("random_name");
            Client.Socket_RandomName -= onNames;
            Assert.Equal(3, names.Count);
        }

        [Fact]
        public void AnInviteCodeRewardsBothPlayers()
        {
            var other = LobbyWorld.OtherPlayer("Lynx4");
            // The other player's code is set to IXLYNX on the server; entering it must leave this
            // player with 120 diamonds and count one invite on the other's record.
            LobbyWorld.Server.Players.Change(other, p => p["user"]["invite_code"] = "IXLYNX");
            LobbyWorld.Request("input_invite_code {\"invite_code\":\"IXLYNX\"}");
            Assert.Equal(120, Client.UserData.Diamond);
            Assert.Equal(1, (int)other["invited"]);
        }
    }
}
