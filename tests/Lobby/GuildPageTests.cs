/*
 * Drives the lobby's guild pages the way a player would, by pressing buttons and toggles that are
 * reached through their private fields. Each test gives InLobby two delegates. The first receives
 * the player's record and seeds it, along with the other players and guilds that Other and Guild
 * put on the server. The second runs inside the opened lobby and steers the pages. After InLobby
 * returns, the server's guild and player records are read to check what the client's requests
 * changed. Before a step that sends a command, the test takes a ClientData.WaitCommand for it,
 * then runs frames until that command is done before it looks at the result.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby.Guild;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The guild pages from the lobby the start opens: the main menu's guild toggle, the pages' tabs, cells and
    /// modals, against the stand-in server's records.</summary>
    public class GuildPageTests
    {
        /// <summary>A public or private member of a page's data object.</summary>
        static void Tap(object _o, string _button) { Field<Button>(_o, _button).onClick.Invoke(); }

        /// <summary>The pop-up's confirm button.</summary>
        static void Confirm() { Tap(Field<object>(HintPanel.Instance, "m_Buttons"), "確認"); }

        /// <summary>
        /// Reads the hint pop-up's body text through its m_Texts holder; the test for too little
        /// gold compares it with the client's exact message.
        /// </summary>
        static string HintText() { return Field<Text>(Field<object>(HintPanel.Instance, "m_Texts"), "內文").text; }

        /// <summary>Another player's record on the server; its fuid.</summary>
        static string Other(string _name)
        {
            // Each name gets its own record, looked up under "other-" plus the name, with the
            // server's new_player.json text passed to the lookup.
            var other = Server.Players.Find("other-" + _name, File.ReadAllText(Path.Combine(Server.DataDir, "new_player.json")));
            // The name is written onto the record after the lookup, so the cells and the detail
            // page show this name.
            other["user"]["name"] = _name;
            // The fuid is returned so that callers can use it as a key in a guild's members object
            // or list it as an applicant.
            return (string)other["user"]["fuid"];
        }

        /// <summary>A guild on the server, its members (fuid: job) and applicants.</summary>
        static void Guild(string _id, string _name, int _applyFor, JsonObject _members, params string[] _applicants)
        {
            // Any guild already stored under the same id is replaced. The icon holds six empty
            // strings until a badge is chosen. The members object maps each fuid to a job number,
            // with 3 used for the leader throughout these tests. An apply_for of 1 lets an
            // applicant in directly, while 0 keeps applicants waiting in the applicants list.
            Server.Players.Guilds[_id] = new JsonObject
            {
                ["guild_id"] = _id, ["name"] = _name, ["level"] = 1, ["icon"] = new JsonArray("", "", "", "", "", ""), ["introduce"] = "", ["msg"] = "",
                ["apply_for"] = _applyFor, ["member_invite"] = 1, ["members"] = _members, ["applicants"] = new JsonArray(_applicants.Select(a => (JsonNode)a).ToArray()),
            };
        }

        /// <summary>Runs frames until the list shows no cell of the type that matches.</summary>
        static void NoCell<T>(Func<T, bool> _which) where T : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            // The condition holds when every cell of the type is either inactive or fails the
            // match, so an empty list passes as well. This is how a filtered or removed row is
            // waited out.
            Frames(() => UnityEngine.Object.FindObjectsOfType<T>().All(c => !c.active || !_which(c)));
        }

        /// <summary>
        /// Reads the server's members object each time it is called, so counts and jobs reflect
        /// what the client's commands have changed so far.
        /// </summary>
        static JsonObject Members(string _guild) { return (JsonObject)Server.Players.Guilds[_guild]["members"]; }

        /// <summary>
        /// Looked up again on every use from the main menu page, so the toggle belongs to whichever
        /// page instance is currently open.
        /// </summary>
        static ToggleEx GuildToggle { get { return Field<ToggleEx>(Page<MainMenuPanel>(), "m_GuildToggle"); } }

        /// <summary>A member's way in: the guild toggle's first tap opens the page without a guild (the menu has had no
        /// guild detail yet), back on the main page its next tap the guild page, which asks for its guild.</summary>
        static void ToGuildPage()
        {
            // The first tap lands on the choose-guild page because the menu has no guild detail
            // yet; switching the toggle off returns to the main page.
            GuildToggle.isOn = true;
            GuildToggle.isOn = false;
            // The wait is taken before the tap that sends guild_detail, so the answer to that tap
            // is the one counted.
            var detail = ClientData.Instance.WaitCommand("guild_detail");
            // The page switches as soon as the toggle is set, which is why the page check comes
            // before the detail is waited for.
            GuildToggle.isOn = true;
            Assert.Equal(LobbyPage.Guild, Ixvirex.Lobby.Instance.currentPage);
            Frames(() => detail.IsDone);
        }

        [Fact]
        public void AGuildIsCreatedWithTheChosenBadgeAndItsPageOpens()
        {
            // An empty seed: the new player has no guild and keeps the gold from the template.
            InLobby(p => { }, info =>
            {
                GuildToggle.isOn = true;
                Assert.Equal(LobbyPage.ChooseGuild, Ixvirex.Lobby.Instance.currentPage);
                Field<ToggleEx>(Field<object>(Page<NoGuildPanel>(), "m_Toggle"), "GuildCreate").isOn = true;
                GuildCreatePanel form = Field<GuildCreatePanel>(Page<NoGuildPanel>(), "m_CreateGuildPanel");
                Field<InputField>(form, "m_GuildNameInputField").text = "Falcons";
                // the badge editor: the pattern's second choice (its second colour)
                Tap(form, "m_EditIconButton");
                // One press of the pattern's right button, which on the server becomes the icon
                // entry checked below.
                Tap(Field<object>(LobbyModal.Instance.EditGuildIconPanel, "m_Icon"), "m_RightButton");
                Tap(LobbyModal.Instance.EditGuildIconPanel, "m_ConfirmButton");
                Tap(form, "m_ConfirmButton");
                var create = ClientData.Instance.WaitCommand("guild_create");
                // The pop-up's confirm is what sends guild_create, so the wait is taken just
                // before it. The second Confirm dismisses the pop-up that appears once the create
                // is done.
                Confirm();
                Frames(() => create.IsDone);
                Confirm();
                Assert.Equal(LobbyPage.Guild, Ixvirex.Lobby.Instance.currentPage);
                // Gold is checked in frames because it only changes when the server sends the
                // wallet after the create.
                Frames(() => ClientData.Instance.Gold == 500); // the founding's price, from the wallet the server sends after
            });

            JsonObject guild = (JsonObject)Server.Players.Guilds.Single().Value;
            Assert.Equal("Falcons", (string)guild["name"]);
            // The single right press shows up as index 3 of the stored icon array.
            Assert.Equal("#FF0000FF", (string)guild["icon"][3]);
            // Index 1 of the server's money array is the value the client reads back as Gold,
            // which is 500 in both places.
            Assert.Equal(500, (int)Server.Players.All()[0]["user"]["money"][1]);
        }

        [Fact]
        public void AnOptionTurnedOffBeforeTheFormClosedIsOnAgainWhenItReopens()
        {
            InLobby(p => { }, info =>
            {
                GuildToggle.isOn = true;
                var tabs = Field<object>(Page<NoGuildPanel>(), "m_Toggle");
                GuildCreatePanel form = Field<GuildCreatePanel>(Page<NoGuildPanel>(), "m_CreateGuildPanel");
                Field<ToggleEx>(tabs, "GuildCreate").isOn = true;
                // Each tap flips its option off from its default, so both options are off before
                // the form is closed.
                Tap(Field<object>(form, "m_OpenInviteToggle"), "m_Button");
                Tap(Field<object>(form, "m_OpenJoinToggle"), "m_Button");
                // the list's tab closes the form; the create tab opens it again, both options shown on
                Field<ToggleEx>(tabs, "GuildList").isOn = true;
                Field<ToggleEx>(tabs, "GuildCreate").isOn = true;
                Field<InputField>(form, "m_GuildNameInputField").text = "Falcons";
                Tap(form, "m_ConfirmButton");
                var create = ClientData.Instance.WaitCommand("guild_create");
                Confirm();
                Frames(() => create.IsDone);
            });

            JsonObject guild = (JsonObject)Server.Players.Guilds.Single().Value;
            // Both flags are stored as 1, so the options sent with the create are the ones shown
            // after the reopen, not the ones turned off before it.
            Assert.Equal(1, (int)guild["apply_for"]);
            Assert.Equal(1, (int)guild["member_invite"]);
        }

        [Fact]
        public void WithTooLittleGoldNoGuildIsAskedFor()
        {
            // Gold is set to 100 before the lobby opens, which is too little to found a guild.
            InLobby(p => p["user"]["money"][1] = 100, info =>
            {
                GuildToggle.isOn = true;
                Field<ToggleEx>(Field<object>(Page<NoGuildPanel>(), "m_Toggle"), "GuildCreate").isOn = true;
                GuildCreatePanel form = Field<GuildCreatePanel>(Page<NoGuildPanel>(), "m_CreateGuildPanel");
                Field<InputField>(form, "m_GuildNameInputField").text = "Falcons";
                Tap(form, "m_ConfirmButton");
                // The confirm here only closes the warning pop-up, so no command is awaited.
                Confirm();
                Assert.Equal("金幣不足無法建立公會", HintText());
            });
            // The server never received a create, so no guild record exists.
            Assert.Empty(Server.Players.Guilds);
        }

        [Fact]
        public void AGuildIsFoundReadAndJoinedFromTheList()
        {
            // Both guilds accept applicants directly (apply_for 1) and each has a single leader
            // created through Other.
            InLobby(p => { Guild("501", "Beavers", 1, new JsonObject { [Other("Kite1")] = 3 }); Guild("502", "Otters", 1, new JsonObject { [Other("Seal3")] = 3 }); }, info =>
            {
                // the list shows both guilds; the search finds the second
                GuildToggle.isOn = true;
                Cell<GuildListCell>(c => Field<Text>(c, "m_GuildName").text == "Beavers");
                Cell<GuildListCell>(c => Field<Text>(c, "m_GuildName").text == "Otters");
                NoGuildPanel page = Page<NoGuildPanel>();
                // The search text "Ott" matches only the second guild's name, so the Beavers cell
                // must disappear from the list.
                Field<InputField>(page, "m_SearchInputField").text = "Ott";
                Tap(page, "m_FindGuildButton");
                NoCell<GuildListCell>(c => Field<Text>(c, "m_GuildName").text == "Beavers");
                GuildListCell otters = Cell<GuildListCell>(c => Field<Text>(c, "m_GuildName").text == "Otters");
                Tap(otters, "m_DetailButton");
                GuildDetailPanel detail = Field<GuildDetailPanel>(page, "m_GuildDetailPanel");
                Frames(() => Field<Text>(detail, "m_GuildName").text == "Otters");
                Assert.Contains("Seal3", Field<Text>(detail, "m_LeaderName").text);
                // the detail's apply button (the list stands hidden behind it)
                var apply = ClientData.Instance.WaitCommand("guild_apply_for");
                Tap(detail, "m_ApplyButton");
                Frames(() => apply.IsDone);
                // The list cell behind the detail page turns its apply button off once the answer
                // arrives.
                Assert.False(Field<Button>(otters, "m_ApplyButton").interactable);
            });
            // Because apply_for is 1, the application adds the player straight to the members, so
            // Seal3 and the player make 2.
            Assert.Equal(2, Members("502").Count);
        }

        [Fact]
        public void TheLeaderTakesOneApplicantRefusesAnotherPromotesAndKicks()
        {
            string kite = null, crow = null, owl = null;
            InLobby(p =>
            {
                kite = Other("Kite1");
                crow = Other("Crow2");
                owl = Other("Owl4");
                // With apply_for 0, Kite1 and Crow2 are listed as applicants. Owl4 starts at job 1
                // and the player at job 3.
                Guild("501", "Falcons", 0, new JsonObject { [owl] = 1, [(string)p["user"]["fuid"]] = 3 }, kite, crow);
            }, info =>
            {
                ToGuildPage();
                GuildPanel page = Page<GuildPanel>();
                Field<ToggleEx>(Field<object>(page, "m_Toggle"), "GuildMembers").isOn = true;
                GuildMemberPanel members = Field<GuildMemberPanel>(page, "m_GuildMemberPanel");
                Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4");
                // the applicants: the first is taken, the second turned away
                Tap(members, "m_CheckApplyButton");
                Tap(Cell<ApplyInfoCell>(c => Field<Text>(c, "m_NameText").text == "Kite1"), "m_AgreeButton");
                // Agreeing moves Kite1 from the applicants into the members on the server.
                Frames(() => Members("501").ContainsKey(kite));
                Tap(Cell<ApplyInfoCell>(c => Field<Text>(c, "m_NameText").text == "Crow2"), "m_DisagreeButton");
                // The applicants list is empty only after both entries are gone, one by the
                // earlier agree and one by this disagree.
                Frames(() => Server.Players.Guilds["501"]["applicants"].AsArray().Count == 0);
                Frames(() => UnityEngine.Object.FindObjectsOfType<ApplyInfoCell>().All(c => !c.active));
                // a member's edit: the job up one (vice leader), then out
                EditGuildJobPanel edit = LobbyModal.Instance.EditGuildJobPanel;
                Tap(Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4"), "m_EditButton");
                Field<ToggleEx>(edit, "m_JobButton").isOn = true;
                Tap(edit, "m_ConfirmButton");
                // The cell is waited for until it shows job 2, which is Owl4's job 1 raised by
                // one.
                Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4" && Field<Text>(c, "m_Job").text == "2");
                Tap(Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4"), "m_EditButton");
                Field<ToggleEx>(edit, "m_KickButton").isOn = true;
                Tap(edit, "m_ConfirmButton");
                Frames(() => !Members("501").ContainsKey(owl));
                NoCell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4");
            });
            // The accepted applicant joins at job 1 and keeps that job, while the refused one
            // never became a member.
            Assert.Equal(1, (int)Members("501")[kite]);
            Assert.False(Members("501").ContainsKey(crow));
        }

        [Fact]
        public void AKickChosenForOneMemberAndClosedIsNotCarriedToTheNext()
        {
            // kick chosen on one member's edit, closed; the next member's edit confirmed with nothing chosen sends nothing
            string kite = null, owl = null;
            InLobby(p =>
            {
                kite = Other("Kite1");
                owl = Other("Owl4");
                Guild("501", "Falcons", 0, new JsonObject { [owl] = 1, [kite] = 1, [(string)p["user"]["fuid"]] = 3 });
            }, info =>
            {
                ToGuildPage();
                Field<ToggleEx>(Field<object>(Page<GuildPanel>(), "m_Toggle"), "GuildMembers").isOn = true;
                EditGuildJobPanel edit = LobbyModal.Instance.EditGuildJobPanel;
                Tap(Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Owl4"), "m_EditButton");
                Field<ToggleEx>(edit, "m_KickButton").isOn = true;
                Tap(edit, "m_CloseButton");
                Tap(Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Kite1"), "m_EditButton");
                // The kick border chosen for Owl4 is hidden when Kite1's edit opens, so the kick
                // choice does not carry over.
                Assert.False(Field<Image>(edit, "m_KickBorder").gameObject.activeSelf);
                Tap(edit, "m_ConfirmButton");
                // the same member's promotion next: its answer comes after any the empty confirm asked for
                Tap(Cell<GuildMemberCell>(c => Field<Text>(c, "m_PlayerName").text == "Kite1"), "m_EditButton");
                Field<ToggleEx>(edit, "m_JobButton").isOn = true;
                var job = ClientData.Instance.WaitCommand("guild_job");
                Tap(edit, "m_ConfirmButton");
                Frames(() => job.IsDone);
            });
            // Owl4 keeps job 1, which proves the empty confirm sent no kick. Kite1 rises from 1 to
            // 2 through the promotion that was awaited.
            Assert.Equal(1, (int?)Members("501")[owl]);
            Assert.Equal(2, (int?)Members("501")[kite]);
        }

        [Fact]
        public void AMemberLeavesTheGuildAndTheMainPageOpens()
        {
            // Seal3 leads the guild and the player is a job-1 member, so the quit button applies
            // to the player.
            InLobby(p => Guild("501", "Falcons", 1, new JsonObject { [Other("Seal3")] = 3, [(string)p["user"]["fuid"]] = 1 }), info =>
            {
                ToGuildPage();
                GuildPanel page = Page<GuildPanel>();
                Field<ToggleEx>(Field<object>(page, "m_Toggle"), "GuildMembers").isOn = true;
                Tap(Field<GuildMemberPanel>(page, "m_GuildMemberPanel"), "m_QuitGuildButton");
                var leave = ClientData.Instance.WaitCommand("guild_leave");
                // The pop-up's confirm sends guild_leave, so the wait is taken before it.
                Confirm();
                Frames(() => leave.IsDone);
                Assert.Equal(LobbyPage.Main, Ixvirex.Lobby.Instance.currentPage);
            });
            // Only the leader Seal3 remains in the guild after the player leaves.
            Assert.Single(Members("501"));
        }

        [Fact]
        public void AGuildMissionsRewardIsTakenFromItsTab()
        {
            InLobby(p =>
            {
                Guild("501", "Falcons", 1, new JsonObject { [(string)p["user"]["fuid"]] = 3 });
                // Progress equals the target and reward is still 0, so the mission is complete
                // with its reward untaken, and the tab's single cell offers it.
                p["mission"]["2"] = new JsonObject { ["mission_id"] = "2", ["progress"] = 1, ["target"] = 1, ["reward"] = 0, ["visible"] = 1, ["until"] = 0 };
            }, info =>
            {
                ToGuildPage();
                Field<ToggleEx>(Field<object>(Page<GuildPanel>(), "m_Toggle"), "GuildMission").isOn = true;
                var reward = ClientData.Instance.WaitCommand("get_mission_reward");
                Tap(Cell<Ixvirex.UI.Lobby.Mission.DailyMission.MissionListCellView>(), "m_Button");
                Frames(() => reward.IsDone);
                Assert.Equal(1, ClientData.Instance.GetItemCountInBackpack("80005"));
            });
            // The server marks the reward as taken by setting the mission's reward field from 0 to
            // 1.
            Assert.Equal(1, (int)Server.Players.All()[0]["mission"]["2"]["reward"]);
        }

        [Fact]
        public void TheLeadersSettingsFormTakesTheBadgeChosen()
        {
            // the lobby tab's edit button opens the settings form; its badge editor's choice comes back to the form
            InLobby(p => Guild("501", "Falcons", 1, new JsonObject { [(string)p["user"]["fuid"]] = 3 }), info =>
            {
                ToGuildPage();
                Tap(Field<GuildLobbyPanel>(Page<GuildPanel>(), "m_GuildLobbyPanel"), "m_EditGuildButton");
                GuildSettingModal form = LobbyModal.Instance.GuildSettingModal;
                // The canvas is checked right after the tap because the settings form shows
                // through its canvas.
                Assert.True(Field<UnityEngine.Canvas>(form, "m_Canvas").enabled);
                Tap(form, "m_EditIconButton");
                Tap(Field<object>(LobbyModal.Instance.EditGuildIconPanel, "m_IconFrame"), "m_RightButton");
                Tap(LobbyModal.Instance.EditGuildIconPanel, "m_ConfirmButton");
                // The form's badge frame takes the colour chosen in the icon editor, red after one
                // right press on the frame's selector.
                Assert.Equal(UnityEngine.Color.red, Field<RawImage>(form, "m_IconFrame").color);
            });
        }
    }
}
