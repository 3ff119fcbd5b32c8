/*
 * Walks through the lobby's community pages: leaderboard, friend tabs, mail, the player's own
 * profile and weapon-material pieces, all in the lobby that StartLobby's InLobby opens. Each test
 * seeds player records on Server in InLobby's first delegate, which receives this player's record,
 * before the lobby loads. It then taps real buttons in the second delegate. Private fields are
 * reached by reflection, and Frames runs frames until a reply or a screen state shows. Some tests
 * switch to the main page before the delegate ends so the community page lets go of the client's
 * replies, then check Server's records afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Community;
using Ixvirex.UI.Lobby.Community.Friends;
using Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial;
using Ixvirex.UI.Lobby.Community.Mail;
using Ixvirex.UI.Lobby.Leaderboard;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The community pages (hub, leaderboard, friends, mail, profile) tapped through in the lobby the start opens.</summary>
    public class CommunityPageTests
    {
        /// <summary>Another player's record on the lobby's server, named.</summary>
        static JsonObject Other(string _name)
        {
            // Server.Players.Find gets the key "other-" plus the name and new_player.json's text
            // as the starting record. The name is then written into that record.
            var other = Server.Players.Find("other-" + _name, File.ReadAllText(Path.Combine(Server.DataDir, "new_player.json")));
            Server.Players.Change(other, p => p["user"]["name"] = _name);
            return other;
        }

        /// <summary>Other players in a relation to this one (its record as prepare has it): 2 friends, 0 they invited this one.</summary>
        static string[] Related(JsonObject _me, int _mine, params string[] _names)
        {
            string me = (string)_me["user"]["fuid"];
            // A record without relations gets a new object. The assignment's value is that same
            // stored object, so writes through mine land in the record itself.
            var mine = (JsonObject)(_me["relations"] = _me["relations"] ?? new JsonObject());
            // Select is lazy; ToArray runs it at once so every related player exists before the
            // lobby loads.
            return _names.Select(n =>
            {
                var other = Other(n);
                // The other side stores 1 where this side stores 0, and the same value otherwise.
                // With _mine 2, both sides store 2 (friends). With _mine 0, the other stores 1 and
                // this player 0, an invitation to this player.
                Server.Players.Change(other, o => o["relations"] = new JsonObject { [me] = _mine == 0 ? 1 : _mine });
                // This player's side is keyed by the other's fuid, and that fuid is also what the
                // method returns for each name.
                mine[(string)other["user"]["fuid"]] = _mine;
                return (string)other["user"]["fuid"];
            }).ToArray();
        }

        /// <summary>Opens the friend page from the hub on the tab of that name (its list asked of the server).</summary>
        static CommunityFriendPanel FriendTab(string _tab)
        {
            Frames(() => Time.time > 10.5f); // a tab asks for its list at most once in ten seconds of the game's clock
            // The wait is registered before the tab is switched on, because switching it on is
            // what sends get_friend_list.
            var list = ClientData.Instance.WaitCommand("get_friend_list");
            FromHub("m_CompanyButton", LobbyPage.CommunityFriend);
            var page = UnityEngine.Object.FindObjectOfType<CommunityFriendPanel>();
            object toggles = Field<object>(page, "m_Toggles");
            ((ToggleEx)toggles.GetType().GetField(_tab).GetValue(toggles)).isOn = true;
            Frames(() => list.IsDone);
            return page;
        }

        static CommunityFriendCell FriendCell(string _name)
        {
            // Waits for an active friend cell whose name text equals the name, and returns it.
            return Active<CommunityFriendCell>(c => Field<Text>(c, "m_NameText").text == _name);
        }

        /// <summary>Taps the button and runs frames until the command's reply is handled.</summary>
        static void Tap(Button _button, string _command)
        {
            var wait = ClientData.Instance.WaitCommand(_command);
            // The wait is registered before the click, so a reply sent during onClick is still
            // caught.
            _button.onClick.Invoke();
            Frames(() => wait.IsDone);
        }

        static bool Shown(Component _dialog)
        {
            // A dialog counts as shown while its own m_Canvas is enabled.
            return Field<Canvas>(_dialog, "m_Canvas").enabled;
        }

        /// <summary>Runs frames until the loading overlay is gone (a reply hides it within its first second), failing if it stays (its timeout then opens the retry dialog).</summary>
        static void OverlayGone()
        {
            Frames(() => !Shown(LobbyModal.Instance.LoadingModal));
        }

        /// <summary>Opens the player's own profile from the leaderboard (its own row's info button).</summary>
        static PlayerInfoMain OwnProfile()
        {
            var list = ClientData.Instance.WaitCommand("ranking_list");
            FromHub("m_RankingButton", LobbyPage.CommunityRanking);
            Frames(() => list.IsDone);
            // The player's own row is found by matching its name text to ClientData's UserName.
            // The page change happens during the click, as the next assertion requires.
            Field<Button>(Active<LeaderboardRankCellView>(c => RankName(c) == ClientData.Instance.UserName), "m_InfoButton").onClick.Invoke();
            Assert.Equal(LobbyPage.PlayerInfo, Ixvirex.Lobby.Instance.currentPage);
            return UnityEngine.Object.FindObjectOfType<PlayerInfoMain>();
        }

        static T Member<T>(object _o, string _data, string _member)
        {
            object data = Field<object>(_o, _data);
            // Reads a public field from the value of a private field, for example m_Texts, then
            // Name.
            return (T)data.GetType().GetField(_member).GetValue(data);
        }

        /// <summary>Types the text into the field and ends the edit.</summary>
        static void Type(InputField _field, string _text)
        {
            // Activating first and deactivating after makes the new text an edit that begins and
            // ends, as typing would.
            _field.ActivateInputField();
            _field.text = _text;
            _field.DeactivateInputField();
        }

        /// <summary>The main menu's community toggle opens the hub; its button of that name opens its page.</summary>
        static void FromHub(string _button, LobbyPage _page)
        {
            // The hub is checked to be the Company page before its button is tapped. The page the
            // button leads to is then checked too, so a wrong button fails at once.
            Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_CommunityToggle").isOn = true;
            Assert.Equal(LobbyPage.Company, Ixvirex.Lobby.Instance.currentPage);
            Field<Button>(UnityEngine.Object.FindObjectOfType<CommunityPanel>(), _button).onClick.Invoke();
            Assert.Equal(_page, Ixvirex.Lobby.Instance.currentPage);
        }

        static T Active<T>(Func<T, bool> _match) where T : Component
        {
            T found = null;
            // found is assigned inside the predicate, so Frames stops on the first frame where an
            // active matching component exists and leaves that component in found.
            Frames(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && _match(c))) != null);
            PlayerLoopDriver.Frame(Host.FrameTime); // on screen: its Start has run
            return found;
        }

        static string RankName(LeaderboardRankCellView _cell)
        {
            return Field<Text>(_cell, "m_PlayerName").text;
        }

        [Fact]
        public void TheLeaderboardListsTheTierAndARankCellOpensThatPlayersProfile()
        {
            InLobby(p => { }, info =>
            {
                // Wolf3's record is created before the leaderboard is asked for, so its row can be
                // part of the list.
                Other("Wolf3");
                FromHub("m_RankingButton", LobbyPage.CommunityRanking);
                var wolf = Active<LeaderboardRankCellView>(c => RankName(c) == "Wolf3");
                Field<Button>(wolf, "m_InfoButton").onClick.Invoke();
                Frames(() => Ixvirex.Lobby.Instance.currentPage == LobbyPage.PlayerInfo);
                Assert.Equal("Wolf3", Member<Text>(UnityEngine.Object.FindObjectOfType<PlayerInfoMain>(), "m_Texts", "Name").text);
                // Back from a profile opened on the leaderboard returns to the leaderboard, not to
                // the main page.
                Ixvirex.GlobalBack.OnBack();
                Assert.Equal(LobbyPage.CommunityRanking, Ixvirex.Lobby.Instance.currentPage);
            });
        }

        [Fact]
        public void TheNextTierIsAskedOfTheServerAndListed()
        {
            // the information panel's rank button opens the leaderboard; the list menu's next button pages from the
            // player's tier (bronze) to silver, which is fetched on its own; back goes to the main page
            InLobby(p => { }, info =>
            {
                // Puma9 is put in group 2 with 420 points. The block ends with return 0 because
                // Change is handed a delegate that yields a value.
                Server.Players.Change(Other("Puma9"), p => { p["rank"]["group"] = 2; p["rank"]["score"] = 420; return 0; });
                var list = ClientData.Instance.WaitCommand("ranking_list");
                Field<Button>(info, "m_RankGroupButton").onClick.Invoke();
                Assert.Equal(LobbyPage.CommunityRanking, Ixvirex.Lobby.Instance.currentPage);
                // The first list, for the player's own tier, has to arrive before the next button
                // can page on.
                Frames(() => list.IsDone);
                var wait = ClientData.Instance.WaitCommand("ranking_list_by_group");
                Field<Button>(Field<LeaderboardListMenu>(Field<LeaderboardListPanel>(UnityEngine.Object.FindObjectOfType<LeaderboardMain>(), "m_ListPanel"), "m_ListMenu"), "m_NextButton").onClick.Invoke();
                Frames(() => wait.IsDone);
                var puma = Active<LeaderboardRankCellView>(c => RankName(c) == "Puma9");
                Assert.Equal("420", Field<Text>(puma, "m_Score").text);
                // The next button moves one tier from bronze, so Puma9's group 2 is listed on the
                // silver page.
                Assert.Equal(RankGroupType.Silver, LeaderboardRankModel.Instance.CurrentGroupPage);
                Ixvirex.GlobalBack.OnBack();
                Assert.Equal(LobbyPage.Main, Ixvirex.Lobby.Instance.currentPage);
            });
        }

        [Fact]
        public void TheLeaderboardReopenedAfterAnotherTabAsksAgainForThePlayersTier()
        {
            // paged to silver, then the reward tab and back to the main page: the rank button opens the world list anew, at
            // the player's tier (bronze), asked of the server again
            InLobby(p => { }, info =>
            {
                var list = ClientData.Instance.WaitCommand("ranking_list");
                Field<Button>(info, "m_RankGroupButton").onClick.Invoke();
                Frames(() => list.IsDone);
                var board = UnityEngine.Object.FindObjectOfType<LeaderboardMain>();
                var wait = ClientData.Instance.WaitCommand("ranking_list_by_group");
                Field<Button>(Field<LeaderboardListMenu>(Field<LeaderboardListPanel>(board, "m_ListPanel"), "m_ListMenu"), "m_NextButton").onClick.Invoke();
                Frames(() => wait.IsDone);
                // Index 2 of m_MenuToggles is the reward tab; index 3 is the rules tab, used in a
                // later test.
                Field<System.Collections.Generic.List<MenuToggleStyle1>>(board, "m_MenuToggles")[2].isOn = true;
                // Back from the leaderboard, even on the reward tab, lands on the main page.
                Ixvirex.GlobalBack.OnBack();
                Assert.Equal(LobbyPage.Main, Ixvirex.Lobby.Instance.currentPage);
                list = ClientData.Instance.WaitCommand("ranking_list");
                Field<Button>(info, "m_RankGroupButton").onClick.Invoke();
                Frames(() => list.IsDone);
                // Reopened, the leaderboard starts again at the player's own tier instead of the
                // silver page it was left on.
                Assert.Equal(RankGroupType.Bronze, LeaderboardRankModel.Instance.CurrentGroupPage);
            });
        }

        [Fact]
        public void AFriendsProfileOpensFromTheListAndTheFriendIsDeleted()
        {
            string[] fox = null;
            // Related with 2 makes Fox9 a friend on both records before the lobby loads.
            InLobby(p => fox = Related(p, 2, "Fox9"), info =>
            {
                FriendTab("Friend");
                Field<Button>(FriendCell("Fox9"), "m_DetailButton").onClick.Invoke();
                Frames(() => Ixvirex.Lobby.Instance.currentPage == LobbyPage.PlayerInfo);
                var amount = ClientData.Instance.WaitCommand("piece_request_amount"); // asked as the page opens again (its reply hides the overlay)
                Ixvirex.GlobalBack.OnBack();
                Assert.Equal(LobbyPage.CommunityFriend, Ixvirex.Lobby.Instance.currentPage);
                Frames(() => amount.IsDone);

                // On a friend's cell the function button opens the delete confirmation.
                Field<Button>(FriendCell("Fox9"), "m_FunctionButton").onClick.Invoke();
                Assert.True(Shown(LobbyModal.Instance.CommunityFriendDeletePanel));
                Tap(Field<Button>(LobbyModal.Instance.CommunityFriendDeletePanel, "m_ConfirmButton"), "del_friend");
                // The client's Friends dictionary, keyed by fuid, has dropped Fox9 once the
                // del_friend reply is handled.
                Assert.False(ClientData.Instance.Friends.ContainsKey(fox[0]));
                OverlayGone();
                // Only active cells count, so a cell kept for reuse but hidden does not fail the
                // check.
                Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<CommunityFriendCell>(), c => c.gameObject.activeInHierarchy && Field<Text>(c, "m_NameText").text == "Fox9");
            });
            // On the server, Fox9's relation entry for this player has gone too.
            Assert.Null(Server.Players.ByFuid(fox[0])["relations"][ClientData.Instance.UserData.fuid]);
        }

        [Fact]
        public void InvitationsAreAnsweredOneAtATimeThenTheRestRejected()
        {
            // the invitations tab: one rejected and one accepted from their cells' confirm dialog, the rest rejected at once
            string[] elks = null;
            // Related with 0 gives four invitations to this player, one per Elk.
            InLobby(p => elks = Related(p, 0, "Elk1", "Elk2", "Elk3", "Elk4"), info =>
            {
                FriendTab("Invite");
                var answer = LobbyModal.Instance.CommunityFriendResponsePanel;
                // The disagree and agree buttons only open the response panel; nothing is sent
                // until its confirm button is tapped.
                Field<Button>(FriendCell("Elk1"), "m_DisagreeButton").onClick.Invoke();
                Tap(Field<Button>(answer, "m_ConfirmButton"), "reject_friend");
                Field<Button>(FriendCell("Elk2"), "m_AgreeButton").onClick.Invoke();
                Tap(Field<Button>(answer, "m_ConfirmButton"), "accept_friend");
                // An accepted invitation ends with the system message dialog shown.
                Assert.True(Shown(LobbyModal.Instance.SystemMessageDialog));
                object buttons = Field<object>(Field<object>(UnityEngine.Object.FindObjectOfType<CommunityFriendPanel>(), "m_InviteListPage"), "m_Btns");
                // RejectAll sends one command for the invitations still open, Elk3 and Elk4.
                Tap((Button)buttons.GetType().GetField("RejectAll").GetValue(buttons), "reject_all_friend");
                // Only Elk2, the accepted one, remains in Friends, now as a friend.
                Assert.Equal(new[] { elks[1] }, ClientData.Instance.Friends.Keys);
                Assert.Equal(FriendData.RelationType.Friend, ClientData.Instance.Friends[elks[1]].Relationship);
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main); // the page left: its tab lets go of the client's replies
            });
            // Elk2's record on the server now stores 2 for this player, the friend value.
            Assert.Equal(2, (int)Server.Players.ByFuid(elks[1])["relations"][ClientData.Instance.UserData.fuid]);
        }

        [Fact]
        public void AllInvitationsAreAccepted()
        {
            string[] yaks = null;
            InLobby(p => yaks = Related(p, 0, "Yak1", "Yak2"), info =>
            {
                object buttons = Field<object>(Field<object>(FriendTab("Invite"), "m_InviteListPage"), "m_Btns");
                // AgreeAll accepts both invitations with a single accept_all_friend command.
                Tap((Button)buttons.GetType().GetField("AgreeAll").GetValue(buttons), "accept_all_friend");
                Assert.All(yaks, y => Assert.Equal(FriendData.RelationType.Friend, ClientData.Instance.Friends[y].Relationship));
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
        }

        [Fact]
        public void APlayerIsInvitedByIdAndAnIdOfAnotherLengthIsRefused()
        {
            // the friend list's add button opens the dialog; an id that is not ten characters shows C0003 and sends nothing
            InLobby(p => { }, info =>
            {
                var deer = Other("Deer6");
                object buttons = Field<object>(Field<object>(FriendTab("Friend"), "m_FriendPage"), "m_Btns");
                ((Button)buttons.GetType().GetField("AddByFUID").GetValue(buttons)).onClick.Invoke();
                var add = LobbyModal.Instance.CommunityFriendAddModal;
                Assert.True(Shown(add));
                // "12345" has five characters, not ten, so the system message shows and no invite
                // is sent. Deer6's relations stay null.
                Field<InputField>(add, "m_InputField").text = "12345";
                Field<Button>(add, "m_ConfirmButton").onClick.Invoke();
                Assert.True(Shown(LobbyModal.Instance.SystemMessageDialog));
                Assert.Null(deer["relations"]);

                // A real fuid passes the length check and the invite goes out.
                Field<InputField>(add, "m_InputField").text = (string)deer["user"]["fuid"];
                Tap(Field<Button>(add, "m_ConfirmButton"), "invite_friend");
                // Deer6's record stores 0 for this player, an invitation, and the client lists
                // Deer6 with the Invite relation.
                Assert.Equal(0, (int)deer["relations"][ClientData.Instance.UserData.fuid]);
                Assert.Equal(FriendData.RelationType.Invite, ClientData.Instance.Friends[(string)deer["user"]["fuid"]].Relationship);
            });
        }

        [Fact]
        public void AMailIsReadItsAttachmentTakenAndThenItIsDeleted()
        {
            // the hub's mail button lists the welcome mail; its cell opens it, the view's button takes the attachment (the
            // reward dialog shows it), and on the mail opened again the same button asks to delete it
            InLobby(p => { }, info =>
            {
                var hub = UnityEngine.Object.FindObjectOfType<CommunityPanel>();
                FromHub("m_MailButton", LobbyPage.CommunityMail);
                // Before the mail is opened, the hub's badge counts one unread mail.
                Assert.Equal("1", Field<Text>(hub, "m_MailCount").text); // the hub's unread badge
                var page = UnityEngine.Object.FindObjectOfType<CommunityMailPanel>();
                var view = Field<CommunityMailViewPanel>(page, "m_MailViewPanel");
                // Opening the mail is what sends get_mail_detail, and that marks it read.
                Tap(Active<CommunityCommonCellView>(c => c.TopText.text == "Welcome").BigButton, "get_mail_detail");
                Assert.True(Shown(view));
                Assert.Equal("Welcome", Field<Text>(view, "m_TitleText").text);
                // Mails is keyed by mail id; the welcome mail has id 1.
                Assert.True(ClientData.Instance.Mails[1].HasRead);
                // With no unread mail left, the badge's root is hidden.
                Assert.False(Field<GameObject>(hub, "m_MailCountRoot").activeSelf);

                // While the attachment is untaken, the action button collects it.
                Tap(Field<Button>(view, "m_ActionButton"), "get_mail_reward");
                Assert.True(Shown(LobbyModal.Instance.RewardItemsDialog));
                // The attachment adds 3 of item 80005 to the backpack.
                Assert.Equal(3, ClientData.Instance.GetItemCountInBackpack("80005"));

                Tap(Active<CommunityCommonCellView>(c => c.TopText.text == "Welcome").BigButton, "get_mail_detail");
                // Once the attachment is taken, the same button opens the delete alert instead.
                Field<Button>(view, "m_ActionButton").onClick.Invoke();
                Assert.True(Shown(LobbyModal.Instance.CommunityDeleteMailAlertModal));
                Tap(Field<Button>(LobbyModal.Instance.CommunityDeleteMailAlertModal, "m_ConfirmButton"), "del_mail");
                Assert.False(ClientData.Instance.Mails.ContainsKey(1));
                // Deleting the mail leaves the items already taken in the backpack.
                Assert.Equal(3, ClientData.Instance.GetItemCountInBackpack("80005"));
            });
        }

        [Fact]
        public void AMailIsSentToAFriendChosenFromTheListAndABlankOneOrOneWithoutReceiverIsNot()
        {
            string[] owl = null;
            InLobby(p => owl = Related(p, 2, "Owl2"), info =>
            {
                FromHub("m_MailButton", LobbyPage.CommunityMail);
                Field<Button>(UnityEngine.Object.FindObjectOfType<CommunityMailPanel>(), "m_WriteMailButton").onClick.Invoke();
                var send = UnityEngine.Object.FindObjectOfType<CommunityMailSendPanel>();
                var button = Field<Button>(send, "m_SendMailButton");
                Type(Field<InputField>(send, "m_TitleInput"), "hi");
                Type(Field<InputField>(send, "m_ContentInput"), "see you");
                Assert.False(button.interactable); // no receiver yet
                // onClick.Invoke ignores interactable, so the send is attempted anyway. It is
                // refused with the hint panel shown.
                button.onClick.Invoke();
                Assert.True(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable); // C0003
                HintPanel.Hide();

                // Choosing a receiver asks the server for the friend list to pick from.
                Tap(Field<Button>(send, "m_ChooseFriendButton"), "get_friend_list");
                Field<Button>(Active<CommunityMailChooseFriendCellView>(c => Field<Text>(c, "m_Nickname").text == "Owl2"), "m_Button").onClick.Invoke();
                Assert.Equal("Owl2", Field<InputField>(send, "m_ReceiverInput").text);
                // Content made only of spaces disables the send button again.
                Type(Field<InputField>(send, "m_ContentInput"), "   ");
                Assert.False(button.interactable);
                Type(Field<InputField>(send, "m_ContentInput"), "see you");
                Assert.True(button.interactable);
                Tap(button, "send_mail");
                Assert.True(Shown(LobbyModal.Instance.SystemMessageDialog));
            });
            // one mail reached the friend: the one with its receiver and a body
            var mails = Server.Players.ByFuid(owl[0])["mail"].AsObject();
            // Of the mails reaching Owl2, only one has the subject "hi", and its body is "see
            // you".
            Assert.Equal(new[] { "see you" }, mails.Where(m => (string)m.Value["subject"] == "hi").Select(m => (string)m.Value["content"]));
        }

        [Fact]
        public void TheOwnProfileRenamesThePlayerAndANameOfSymbolsOnlyCannotBeConfirmed()
        {
            InLobby(p => p["user"]["name"] = "Ace1", info =>
            {
                var profile = OwnProfile();
                Field<Button>(profile, "m_RenameButton").onClick.Invoke();
                var rename = Field<Component>(profile, "m_RenamePanel");
                var input = Field<InputField>(rename, "m_InputField");
                var confirm = Member<Button>(rename, "m_Buttons", "Confirm");
                // Space, ideographic space (U+3000), space: a name of whitespace alone keeps
                // confirm disabled.
                input.text = " \u3000 ";
                Assert.False(confirm.interactable);
                input.text = "Ace7";
                // The rename is confirmed only after the name reads "Ace7" and confirm has become
                // usable.
                Tap(confirm, "rename");
                Assert.Equal("Ace7", Member<Text>(profile, "m_Texts", "Name").text);
                // A hint is shown after a successful rename.
                Assert.True(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
            });
            var me = Server.Players.ByFuid(ClientData.Instance.UserData.fuid);
            Assert.Equal("Ace7", (string)me["user"]["name"]);
            Assert.Equal(0, (int)me["user"]["money"][2]); // a second name costs the rename card
        }

        [Fact]
        public void AHeadIconChosenOnTheDeviceIsUploadedAndThenResetToTheRolesHead()
        {
            // the profile's head icon opens the upload dialog: upload, the album, the device's picture, confirm; then reset
            byte[] picture = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };
            InLobby(p => p["user"]["name"] = "Ace1", info =>
            {
                var profile = OwnProfile();
                var upload = LobbyModal.Instance.HeadIconUploader;
                Field<Button>(profile, "m_HeadIconButton").onClick.Invoke();
                // The first press of m_Button1 chooses upload and the second opens the album,
                // following the dialog's steps.
                Field<Button>(upload, "m_Button1").onClick.Invoke();
                Field<Button>(upload, "m_Button1").onClick.Invoke();
                // ReceivePhotoBase64 is delivered with SendMessage to the Undead component, the
                // way the picker's answer arrives.
                UnityEngine.Object.FindObjectOfType<Undead>().SendMessage("ReceivePhotoBase64", Convert.ToBase64String(picture)); // as the device's picker answers
                // The loading overlay hides once the picture has been taken in; after that the
                // same button confirms.
                Frames(() => Field<Canvas>(LobbyModal.Instance.LoadingModal, "m_Canvas").enabled == false);
                Field<Button>(upload, "m_Button1").onClick.Invoke();
                // customized turns 1 when the upload has been accepted.
                Frames(() => ClientData.Instance.UserData.mugshot.customized == 1);
                Assert.True(Shown(LobbyModal.Instance.SystemMessageDialog));
                // The client's mugshot url is the one stored on the server.
                Assert.Equal(ClientData.Instance.UserData.mugshot.url, (string)Server.Players.ByFuid(ClientData.Instance.UserData.fuid)["user"]["mugshot"]["url"]);

                Field<Button>(profile, "m_HeadIconButton").onClick.Invoke();
                // m_Button2 resets the head icon, which sends reset_mugshot and sets customized
                // back to 0.
                Tap(Field<Button>(upload, "m_Button2"), "reset_mugshot");
                Assert.Equal(0, ClientData.Instance.UserData.mugshot.customized);
            });
            // The server's record is reset as well.
            Assert.Equal(0, (int)Server.Players.ByFuid(ClientData.Instance.UserData.fuid)["user"]["mugshot"]["customized"]);
        }

        [Fact]
        public void ARecommendedPlayerIsInvitedFromTheList()
        {
            // the recommended tab's location button asks for the permission (the user allows), then for the list
            JsonObject deer = null;
            // Deer6 exists before the lobby loads but has no relation to this player, so it can
            // only appear as a recommendation.
            InLobby(p => deer = Other("Deer6"), info =>
            {
                var near = Field<object>(FriendTab("Recommand"), "m_NearFriendPage");
                var recommended = ClientData.Instance.WaitCommand("recommend_friend");
                // Enable first asks for the location permission and then for the recommended list.
                Member<Button>(near, "m_Buttons", "Enable").onClick.Invoke();
                // Runs at most 750 frames, 25 times 30, and stops early once recommend_friend's
                // reply has been handled.
                for (int i = 0; i < 25 * 30 && !recommended.IsDone; i++) PlayerLoopDriver.Frame(Host.FrameTime); // the device's location is looked for (20 s: the device has none)
                var cell = FriendCell("Deer6");
                Tap(Field<Button>(cell, "m_FunctionButton"), "invite_friend");
                OverlayGone();
                // After the invite, the cell's function button is disabled.
                Assert.False(Field<Button>(cell, "m_FunctionButton").interactable); // marked invited
                // Disable turns the location feature off again before the page is left.
                Member<Button>(near, "m_Buttons", "Disable").onClick.Invoke();
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
            // Deer6's record stores 0 for this player, an invitation.
            Assert.Equal(0, (int)deer["relations"][ClientData.Instance.UserData.fuid]);
        }

        static long Now()
        {
            // Unix time in seconds, used for each request's ctime and for its until, one hour
            // (3600) later.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        [Fact]
        public void PiecesGivenToThePlayerArriveAndAFriendsRequestIsSupported()
        {
            // a friend gave two pieces (shown in the support dialog as the tab opens); another friend's open request gets one
            // of the player's pieces, for gold (the reward dialog)
            string[] ram = null;
            InLobby(p =>
            {
                ram = Related(p, 2, "Ram8");
                // A pending gift of 2 pieces of item 70001 from Yak7, handed over when the tab
                // opens.
                p["piece_gifts"] = new JsonArray(new JsonObject { ["name"] = "Yak7", ["item_id"] = "70001", ["amount"] = 2 });
                // Ram8 has an open request for 70001 with 0 pieces got and no supporters, running
                // one hour from now.
                Server.Players.Change(Server.Players.ByFuid(ram[0]), o => o["piece_ask"] = new JsonObject
                    { ["item_id"] = "70001", ["got"] = 0, ["ctime"] = Now(), ["until"] = Now() + 3600, ["supporters"] = new JsonObject() });
            }, info =>
            {
                var list = ClientData.Instance.WaitCommand("piece_request_list");
                FriendTab("WeaponMaterial");
                Frames(() => list.IsDone);
                Assert.True(Shown(LobbyModal.Instance.WeaponMaterialGetSupportModal));
                // After the gift the backpack holds 5 pieces of 70001.
                Assert.Equal(5, ClientData.Instance.GetItemCountInBackpack("70001"));
                int gold = ClientData.Instance.Gold;
                var cell = Active<WeaponMaterialRequestCell>(c => Field<Text>(c, "m_Nickname").text == "Ram8");
                // The amount reads got over needed: "0/5" before the support, "1/5" after.
                Assert.StartsWith("0/5", Field<Text>(cell, "m_RequestAmount").text);
                Tap(Field<Button>(cell, "m_SupportButton"), "support_piece_request");
                Assert.StartsWith("1/5", Field<Text>(cell, "m_RequestAmount").text);
                // Waits for the reward item that carries the gold from the cell.
                Active<WeaponMaterialRequestRewardItem>(c => true); // the gold flies from the cell
                // Supporting gives one piece away (5 to 4) and earns 50 gold.
                Assert.Equal(4, ClientData.Instance.GetItemCountInBackpack("70001"));
                Assert.Equal(gold + 50, ClientData.Instance.Gold);
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
            // Ram8's request on the server has got 1.
            Assert.Equal(1, (int)Server.Players.ByFuid(ram[0])["piece_ask"]["got"]);
        }

        [Fact]
        public void APieceIsAskedForFromTheRolesWeaponMaterials()
        {
            // the ask button lists the roles, the first one's weapon materials; a material's detail dialog confirms the ask
            InLobby(p => { }, info =>
            {
                var list = ClientData.Instance.WaitCommand("piece_request_list");
                var page = FriendTab("WeaponMaterial");
                Frames(() => list.IsDone);
                var requests = Field<WeaponMaterialRequestPanel>(Field<object>(page, "m_WeaponMaterialPage"), "m_WeaponMaterialRequestPanel");
                Field<Button>(requests, "m_AskButton").onClick.Invoke();
                var material = Active<WeaponMaterialAskCellView>(c => true);
                object left = Field<object>(material, "m_LeftContentView");
                ((Button)left.GetType().GetField("m_Button", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(left)).onClick.Invoke();
                Assert.True(Shown(LobbyModal.Instance.ItemDetailDialog));
                Tap(Field<Button>(LobbyModal.Instance.ItemDetailDialog, "m_ConfirmButton"), "ask_piece_request");
                Assert.False(Field<Button>(requests, "m_AskButton").interactable);
                Assert.False(ClientData.Instance.CanAskWeaponMaterial);
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
            // The server stores the new request for 70001 on this player's record.
            Assert.Equal("70001", (string)Server.Players.ByFuid(ClientData.Instance.UserData.fuid)["piece_ask"]["item_id"]);
        }

        [Fact]
        public void AskingTwiceADayAndGivingAFriendMoreThanTwoPiecesAreRefused()
        {
            // the player's request of today is complete: the ask button tells it can't ask again today; the friend's open
            // request already has the two pieces a friend may give: the server's E0212 shows
            InLobby(p =>
            {
                // This player's request of today is already complete: 5 pieces got, made now.
                p["piece_ask"] = new JsonObject { ["item_id"] = "70001", ["got"] = 5, ["ctime"] = Now(), ["until"] = Now() + 3600, ["supporters"] = new JsonObject() };
                string me = (string)p["user"]["fuid"];
                // Ram8's open request already has 2 pieces, both from this player, as the
                // supporters entry keyed by this player's fuid shows.
                Server.Players.Change(Server.Players.ByFuid(Related(p, 2, "Ram8")[0]), o => o["piece_ask"] = new JsonObject
                    { ["item_id"] = "70001", ["got"] = 2, ["ctime"] = Now(), ["until"] = Now() + 3600, ["supporters"] = new JsonObject { [me] = 2 } });
            }, info =>
            {
                var list = ClientData.Instance.WaitCommand("piece_request_list");
                var page = FriendTab("WeaponMaterial");
                Frames(() => list.IsDone);
                // The hint panel is hidden before the ask button is tapped, so the hint checked
                // next comes from the tap.
                Assert.False(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
                Field<Button>(Field<WeaponMaterialRequestPanel>(Field<object>(page, "m_WeaponMaterialPage"), "m_WeaponMaterialRequestPanel"), "m_AskButton").onClick.Invoke();
                Assert.True(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
                HintPanel.Hide();

                int pieces = ClientData.Instance.GetItemCountInBackpack("70001");
                Tap(Field<Button>(Active<WeaponMaterialRequestCell>(c => Field<Text>(c, "m_Nickname").text == "Ram8"), "m_SupportButton"), "support_piece_request");
                Assert.True(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
                // The refused support leaves the piece count unchanged.
                Assert.Equal(pieces, ClientData.Instance.GetItemCountInBackpack("70001"));
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
        }

        [Fact]
        public void TheRewardTabListsEachTiersRewardsAndTheRulesTabOpensTheRulesPage()
        {
            InLobby(p => { }, info =>
            {
                var list = ClientData.Instance.WaitCommand("ranking_list");
                FromHub("m_RankingButton", LobbyPage.CommunityRanking);
                Frames(() => list.IsDone);
                var board = UnityEngine.Object.FindObjectOfType<LeaderboardMain>();
                var tabs = Field<System.Collections.Generic.List<MenuToggleStyle1>>(board, "m_MenuToggles");
                tabs[2].isOn = true;
                var rewards = Field<LeaderboardRewardPanel>(board, "m_RewardPanel");
                // The reward tab opens on the bronze tier's rewards.
                Active<LeaderboardRewardCellView>(c => Field<LeaderboardRewardData>(c, "mData").RankGroup == RankGroupType.Bronze);
                // Menu 2 of the reward panel lists the gold tier's rewards.
                Field<System.Collections.Generic.List<LeaderboardRankGroupToggle>>(rewards, "m_Menus")[2].isOn = true;
                Active<LeaderboardRewardCellView>(c => Field<LeaderboardRewardData>(c, "mData").RankGroup == RankGroupType.Gold);
                // While the reward tab is shown, the list panel's root is inactive.
                Assert.False(Field<GameObject>(Field<LeaderboardListPanel>(board, "m_ListPanel"), "m_Root").activeSelf);

                tabs[3].isOn = true;
                Assert.False(Field<GameObject>(rewards, "m_Root").activeSelf);
                // The rules tab hides the reward panel and gives the web view a rules page URL
                // that ends in a lang query parameter.
                Assert.StartsWith("https://www.game-studio.example/ranking/charts-rules.html?lang=", Field<string>(Field<CommonWebViewPage>(board, "m_WebView"), "mCachedURL"));
            });
        }

        [Fact]
        public void TheFacebookTabShowsNoFriendsWhileNobodyIsSignedIn()
        {
            InLobby(p => { }, info =>
            {
                var page = FriendTab("FBInvite");
                var facebook = Field<Ixvirex.UI.Lobby.Community.Facebook.CommunityFacebookPanel>(Field<object>(page, "m_FbPage"), "m_FbPanel");
                // With nobody signed in, the no-data text is shown.
                Assert.True(Field<Text>(facebook, "m_NoDataText").enabled);
                Assert.False(Field<Button>(facebook, "m_FunctionButton").interactable); // send
                Assert.False(Field<Button>(facebook, "m_FunctionButton2").interactable); // sign in
                // Leaving for the main page releases the friend page before the lobby closes.
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
            });
        }
    }
}
