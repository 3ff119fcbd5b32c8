using Ixvirex.UI.Lobby;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Friends, leaderboard and profile through the stand-in server (issue 13).</summary>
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
            var other = LobbyWorld.OtherPlayer("Hawk7");
            int status = -1;
            UnityEngine.Events.UnityAction<int, string> onInvite = (s, e) => status = s;
            Client.Socket_InviteFriend += onInvite;
            try
            {
                var wait = Client.WaitCommand("invite_friend_by_name");
                FriendUtility.AddFriendByName("Hawk7");
                LobbyWorld.RunUntil(() => wait.IsDone);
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
            return (T)_o.GetType().GetField(_name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_o);
        }

        [Fact]
        public void ChatLineComesBackToThePublicChannelAndABlankLineCannotBeSent()
        {
            var chat = UnityEngine.SceneTable.Spawn("Chat", typeof(Ixvirex.UI.Lobby.Chat.ChatProgressor)).GetComponent<Ixvirex.UI.Lobby.Chat.ChatProgressor>();
            var input = Field<UnityEngine.UI.InputField>(chat, "m_Input");
            var send = Field<UnityEngine.UI.Button>(chat, "m_SendButton");
            string talker = null, said = null;
            UnityEngine.Events.UnityAction<string, string> onTalk = (t, m) => { talker = t; said = m; };
            Client.Socket_Talk += onTalk;
            try
            {
                input.text = " \u3000 ";
                Assert.False(send.interactable);

                input.text = "hello all";
                Assert.True(send.interactable);
                send.onClick.Invoke();
                LobbyWorld.RunUntil(() => said != null);
                Assert.Equal("hello all", said);
                Assert.Equal(Client.UserName, talker);
                Assert.Equal(string.Empty, input.text);
            }
            finally
            {
                Client.Socket_Talk -= onTalk;
                UnityEngine.Object.Destroy(chat.gameObject);
            }
        }

        [Fact]
        public void AcceptedFriendIsListedUntilDeleted()
        {
            var other = LobbyWorld.OtherPlayer("Fox9");
            string fuid = (string)other["user"]["fuid"];
            // the other player invites this one
            LobbyWorld.Server.Players.Change(other, p => p["relations"] = new System.Text.Json.Nodes.JsonObject { [Client.UserData.fuid] = 1 });
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["relations"] = new System.Text.Json.Nodes.JsonObject { [fuid] = 0 });

            var wait = Client.WaitCommand("accept_friend");
            FriendUtility.AcceptFriend(fuid);
            LobbyWorld.RunUntil(() => wait.IsDone);
            Assert.True(Client.Friends.ContainsKey(fuid));

            wait = Client.WaitCommand("del_friend");
            FriendUtility.DeleteFriend(fuid);
            LobbyWorld.RunUntil(() => wait.IsDone);
            Assert.False(Client.Friends.ContainsKey(fuid));
        }

        [Fact]
        public void MailIsReadItsAttachmentTakenOnceThenDeleted()
        {
            uint id = 1;
            LobbyWorld.Request(Client.RequestMailDetail(id));
            Assert.True(Client.Mails[id].HasRead);

            // as CommunityMailViewPanel takes the attachment
            LobbyWorld.Request("get_mail_reward {\"mail_id\":" + id + "}");
            Assert.Equal(3, Client.GetItemCountInBackpack("80005"));
            LobbyWorld.Request("get_mail_reward {\"mail_id\":" + id + "}");
            Assert.Equal(3, Client.GetItemCountInBackpack("80005"));

            LobbyWorld.Request("del_mail {\"mail_id\":" + id + "}");
            Assert.False(Client.Mails.ContainsKey(id));
        }

        [Fact]
        public void SentMailLandsInTheOtherPlayersRecord()
        {
            var other = LobbyWorld.OtherPlayer("Owl2");
            int result = -1;
            UnityEngine.Events.UnityAction<int> onSent = r => result = r;
            Client.Socket_SendMail += onSent;
            // as CommunityMailSendPanel writes it
            LobbyWorld.Request("send_mail {\"subject\":\"hi\",\"content\":\"see you\",\"to_fuid\":\"" + (string)other["user"]["fuid"] + "\"}");
            Client.Socket_SendMail -= onSent;

            Assert.Equal(1, result);
            Assert.Contains(other["mail"].AsObject(), m => (string)m.Value["subject"] == "hi");
        }

        [Fact]
        public void RenameAndRandomNames()
        {
            System.Collections.Generic.List<string> names = null;
            UnityEngine.Events.UnityAction<System.Collections.Generic.List<string>> onNames = l => names = l;
            Client.Socket_RandomName += onNames;
            LobbyWorld.Request("random_name");
            Client.Socket_RandomName -= onNames;
            Assert.Equal(3, names.Count);

            LobbyWorld.Request("rename {\"name\":\"Ace7\"}");
            Assert.Equal("Ace7", Client.UserName);
        }

        [Fact]
        public void SerialCodeRewardsOnceAndInviteCodesRewardBothPlayers()
        {
            SSerial_code_to_reward reward = null;
            System.Action<SSerial_code_to_reward> onReward = r => reward = r;
            Client.Event_serial_code_to_reward += onReward;
            var refreshed = Client.WaitCommand("backpack_refresh");
            LobbyWorld.Request("serial_code_to_reward {\"serial_code\":\"welcome\"}");
            LobbyWorld.RunUntil(() => refreshed.IsDone);
            Assert.Equal(1, reward.result);
            Assert.Equal(5, Client.GetItemCountInBackpack("80005"));
            LobbyWorld.Request("serial_code_to_reward {\"serial_code\":\"welcome\"}");
            Client.Event_serial_code_to_reward -= onReward;
            Assert.Equal(0, reward.result);

            var other = LobbyWorld.OtherPlayer("Lynx4");
            LobbyWorld.Server.Players.Change(other, p => p["user"]["invite_code"] = "IXLYNX");
            LobbyWorld.Request("input_invite_code {\"invite_code\":\"IXLYNX\"}");
            Assert.Equal(120, Client.UserData.Diamond);
            Assert.Equal(1, (int)other["invited"]);

            ClientData.SInviteDownload mine = null;
            System.Action<ClientData.SInviteDownload> onDownload = d => mine = d;
            Client.Socket_InviteDownload += onDownload;
            LobbyWorld.Request("invite_download");
            Client.Socket_InviteDownload -= onDownload;
            Assert.Equal("IX" + Client.UserData.fuid, mine.invite_code);
        }

        [Fact]
        public void GuestAccountIsNotBoundWithoutSocialSignIn()
        {
            bool bound = false;
            System.Action<Ixvirex.UI.Lobby.SocialUtility.SocialPlatform> onBind = p => bound = true;
            Client.Event_BindInfo += onBind;
            LobbyWorld.Request("do_guestID_bind [\"fb\",\"\"]");
            Client.Event_BindInfo -= onBind;
            Assert.False(bound);
        }

        [Fact]
        public void ResetMugshotGoesBackToTheRolesHead()
        {
            LobbyWorld.Server.Players.SetMugshot(Client.Account, "http://127.0.0.1/uploads/1");
            bool? ok = null;
            UnityEngine.Events.UnityAction<bool> onReset = r => ok = r;
            Client.Socket_ResetMugshot += onReset;
            LobbyWorld.Request("reset_mugshot");
            Client.Socket_ResetMugshot -= onReset;

            Assert.True(ok);
            Assert.Equal(0, Client.UserData.mugshot.customized);
            Assert.Equal(0, (int)LobbyWorld.Me["user"]["mugshot"]["customized"]);
        }
    }
}
