using Ixvirex.UI.Lobby.Chat;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Whispers and team chat sent from ChatProgressor through the stand-in server.</summary>
    public class ChatTests : System.IDisposable
    {
        readonly ChatProgressor mChat;

        public ChatTests()
        {
            LobbyWorld.Enter();
            mChat = UnityEngine.SceneTable.Spawn("Chat", typeof(ChatProgressor)).GetComponent<ChatProgressor>();
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(mChat.gameObject);
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        static T Field<T>(object _o, string _name)
        {
            return (T)_o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        /// <summary>Types the line and presses send once the button takes it (after the cooldown between lines), as the player does.</summary>
        void Say(string _line)
        {
            // a line typed within the cooldown's 3 s of the game's start doesn't turn the button on
            LobbyWorld.RunUntil(() => UnityEngine.Time.time > 3f);
            Field<InputField>(mChat, "m_Input").text = _line;
            var send = Field<Button>(mChat, "m_SendButton");
            LobbyWorld.RunUntil(() => send.interactable);
            send.onClick.Invoke();
        }

        [Fact]
        public void WhisperReachesTheOnlinePlayerAndComesBackAndOneToNobodyOnlineFails()
        {
            string from = null, to = null, said = null, failed = null;
            UnityEngine.Events.UnityAction<string, string, string> onWhisper = (f, t, m) => { from = f; to = t; said = m; };
            UnityEngine.Events.UnityAction<string> onFailed = e => failed = e;
            Client.Socket_Whisper += onWhisper;
            Client.Socket_WhisperFailed += onFailed;
            try
            {
                mChat.SpeakerChannelBtnInit(); // as ChatPanel opens
                using (var mole = new Peer("Mole4"))
                {
                    // as the player menu's whisper item picks the target
                    ChatEventDispatcher.SetWhisper("Mole4");
                    Say("meet at the gate");
                    LobbyWorld.RunUntil(() => said != null);
                    Assert.Equal(new[] { Client.UserName, "Mole4", "meet at the gate" }, new[] { from, to, said });
                    Assert.Contains("\"msg\":\"meet at the gate\"", mole.Wait("ch_talk").ToJsonString());
                }

                ChatEventDispatcher.SetWhisper("Ghost0");
                Say("anyone?");
                LobbyWorld.RunUntil(() => failed != null);
            }
            finally
            {
                Client.Socket_Whisper -= onWhisper;
                Client.Socket_WhisperFailed -= onFailed;
            }
        }

        [Fact]
        public void TeamLineComesBackToTheTeamChannel()
        {
            mChat.SpeakerChannelBtnInit(); // the chat as opened in the lobby before the team
            LobbyWorld.Request("team_create {\"mode\":1,\"role\":\"ace\",\"nteam\":2,\"team_size\":4,\"region\":1,\"map\":\"mp_1002\"}");
            LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated);
            string talker = null, said = null;
            UnityEngine.Events.UnityAction<string, string> onTalk = (t, m) => { talker = t; said = m; };
            Client.Socket_TeamTalk += onTalk;
            try
            {
                mChat.SpeakerChannelBtnInit(); // opened again with a team: the team channel is chosen
                Say("ready?");
                LobbyWorld.RunUntil(() => said != null);
                Assert.Equal(Client.UserName, talker);
                Assert.Equal("ready?", said);
            }
            finally
            {
                Client.Socket_TeamTalk -= onTalk;
                LobbyWorld.Request("team_leave");
            }
        }

        [Fact]
        public void ChatFirstOpenedInATeamSendsToTheTeamChannel()
        {
            LobbyWorld.Request("team_create {\"mode\":1,\"role\":\"ace\",\"nteam\":2,\"team_size\":4,\"region\":1,\"map\":\"mp_1002\"}");
            LobbyWorld.RunUntil(() => TeamInfo.Instance.IsTeamCreated);
            string said = null;
            UnityEngine.Events.UnityAction<string, string> onTalk = (t, m) => said = m;
            Client.Socket_TeamTalk += onTalk;
            try
            {
                mChat.SpeakerChannelBtnInit(); // the chat's first opening, with the team there: the team channel is chosen
                Say("on my way");
                LobbyWorld.RunUntil(() => said != null);
                Assert.Equal("on my way", said);
            }
            finally
            {
                Client.Socket_TeamTalk -= onTalk;
                LobbyWorld.Request("team_leave");
            }
        }
    }
}
