/*
 * Drives the lobby's settings menu and payment pages by raising button onClick handlers read from
 * private fields, then checks the page the lobby reports, the dialogs' canvases and texts, and the
 * client's counts. Each test runs inside InLobby. Its first delegate edits the player's JSON
 * record before the lobby opens, and its second holds the taps. Records captured in the first,
 * such as me, are read back afterwards to see what reached the server. Open and Tap form the
 * shared path, and each step asserts the page it leads to. Server answers are caught by calling
 * WaitCommand before the tap and waiting for IsDone after it.
 */
using System;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Iap;
using Ixvirex.UI.Lobby.PreferenceMenu;
using Ixvirex.UI.Lobby.PreferenceMenu.InviteCode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The settings menu's pages and the payment pages, tapped through in the lobby the start opens.</summary>
    public class SettingsPagesTests
    {
        static void Tap(object _page, string _button)
        {
            // Fails with the button's field name when the button is inactive in the hierarchy, so
            // a test never clicks what a player could not see; the click itself goes through
            // onClick, not through input events.
            Assert.True(Field<Button>(_page, _button).gameObject.activeInHierarchy, _button + " is hidden");
            Field<Button>(_page, _button).onClick.Invoke();
        }

        /// <summary>The main menu's settings button, then the menu's entry.</summary>
        static T Open<T>(string _entry, LobbyPage _page) where T : Component
        {
            // The settings button is found by its child name OptionButton rather than by a field;
            // the page must be PreferenceMenu before the entry is tapped, and the entry must lead
            // to _page, otherwise the asserts stop the test before T is looked up.
            UnityEngine.Object.FindObjectOfType<MainMenuPanel>().transform.Find("OptionButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(LobbyPage.PreferenceMenu, Ixvirex.Lobby.Instance.currentPage);
            Tap(UnityEngine.Object.FindObjectOfType<PreferenceMenuMain>(), _entry);
            Assert.Equal(_page, Ixvirex.Lobby.Instance.currentPage);
            // FindObjectOfType only sees active objects, so this is null when the page did not
            // bring up a T.
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>A serialized field of a data object (a page's button group, a setting's control).</summary>
        static bool Shown(Component _dialog)
        {
            // A dialog counts as shown exactly while its m_Canvas is enabled.
            return Field<Canvas>(_dialog, "m_Canvas").enabled;
        }

        /// <summary>The message a lobby dialog (LobbyModal's) was last given.</summary>
        static string Message(Component _dialog)
        {
            // Reads the dialog's m_ContentText label, which the asserts compare with server
            // answers such as unbound or unpaid.
            return Field<Text>(_dialog, "m_ContentText").text;
        }

        static bool Hinted()
        {
            // True only when a HintPanel exists and its canvas group takes input; the null check
            // lets Frames(Hinted) be polled before any hint was ever created.
            return HintPanel.Instance != null && Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable;
        }

        static void SendSerialCode(AwardReceiptMain _page, string _code)
        {
            // The wait is registered before the code is typed and confirmed, so the
            // serial_code_to_reward answer is caught even if it arrives during the tap; the method
            // returns only once that answer is in.
            var wait = ClientData.Instance.WaitCommand("serial_code_to_reward");
            // The code is put straight into the field's text, so no typing events take part.
            Field<InputField>(_page, "m_InputField").text = _code;
            Tap(_page, "m_Confirm");
            Frames(() => wait.IsDone);
        }

        [Fact]
        public void ASerialCodeGivesItsRewardOnceAndAnUnknownOneItsError()
        {
            InLobby(p => { }, info =>
            {
                // AwardReceiptMain is reached through the serial-code entry of the preference
                // menu.
                var page = Open<AwardReceiptMain>("m_RewardSNButton", LobbyPage.AwardReceipt);
                int before = ClientData.Instance.GetItemCountInBackpack("80005");
                // The welcome code adds five of 80005, so a backpack holding 3 before must reach
                // 8, after the reward dialog's canvas is enabled.
                SendSerialCode(page, "welcome");
                Frames(() => Shown(LobbyModal.Instance.RewardItemsDialog));
                Frames(() => ClientData.Instance.GetItemCountInBackpack("80005") == before + 5);

                // Reusing a code must be refused with the same localized E0002 text as an unknown
                // code; the hint is hidden after each refusal so the next Frames(Hinted) waits for
                // a fresh one.
                SendSerialCode(page, "welcome");
                Frames(Hinted);
                Assert.Equal(Localization.Get("錯誤代碼/E0002"), LobbyWorld.HintText());
                HintPanel.Hide();
                SendSerialCode(page, "nothing");
                Frames(Hinted);
                Assert.Equal(Localization.Get("錯誤代碼/E0002"), LobbyWorld.HintText());
                HintPanel.Hide();
                // Neither refusal changed the backpack: 3 before still reads 8.
                Assert.Equal(before + 5, ClientData.Instance.GetItemCountInBackpack("80005"));
            });
        }

        [Fact]
        public void TheServersDebugCodeShowsTheDebugWindowWhosePagesShowTheLog()
        {
            // The debug code is set before the lobby starts; the test sends it in lower case and
            // still expects the debug switch to become visible as soon as the answer is in.
            InLobby(p => Server.DebugCode = "OPENDEBUG", info =>
            {
                var page = Open<AwardReceiptMain>("m_RewardSNButton", LobbyPage.AwardReceipt);
                SendSerialCode(page, "opendebug");
                Assert.True(DebuggerUI.Singleton.SwitchingBtnVisible);
                Field<Button>(DebuggerUI.Singleton, "m_SwitchingBtn").onClick.Invoke();
                // m_Pages[0] is the function list; pages 1 to Length - 1 are opened from its
                // m_FunctionBtns, with button i - 1 opening page i.
                var pages = Field<FunctionUIBase[]>(DebuggerUI.Singleton, "m_Pages");
                Assert.True(pages[0].gameObject.activeInHierarchy);
                PlayerLoopDriver.Frame(Host.FrameTime);
                // each button of the function list opens its page; the first, the log viewer, shows the game's log
                for (int i = pages.Length - 1; i > 0; i--)
                {
                    // The switching button is pressed again each round to bring the list back
                    // before the next button, walking from the last page down to page 1, so the
                    // loop ends with the log viewer showing.
                    Field<Button>(DebuggerUI.Singleton, "m_SwitchingBtn").onClick.Invoke();
                    Field<Button[]>(pages[0], "m_FunctionBtns")[i - 1].onClick.Invoke();
                    // One frame is run so the page switch takes effect before the active states
                    // are checked.
                    PlayerLoopDriver.Frame(Host.FrameTime);
                    Assert.True(pages[i].gameObject.activeInHierarchy && !pages[0].gameObject.activeInHierarchy);
                }
                LogUnitUI row = null;
                // Waits for a log row whose Data is set, since rows can exist before entries fill
                // them; row is assigned inside the condition so the text can be read after the
                // wait.
                Frames(() => (row = Array.Find(pages[1].GetComponentsInChildren<LogUnitUI>(), u => u.Data != null)) != null);
                Assert.NotEmpty(Field<Text>(row, "m_Text").text);
                // The window is closed and its switch hidden so later tests start without the
                // debug UI.
                DebuggerUI.Singleton.CloseWindow();
                DebuggerUI.Singleton.SwitchingBtnVisible = false;
            });
        }

        [Fact]
        public void TheInviteCodePageShowsThePlayersOwnCodeAndItsRewards()
        {
            InLobby(p => { }, info =>
            {
                var page = Open<InviteCodeMain>("m_InviteCodeButton", LobbyPage.InviteCode);
                var main = Field<InviteCodeMainPage>(page, "m_MainPage");
                // The code label fills in only after the server answers, so the wait is on
                // non-empty text; it must then read IX followed by the player's fuid.
                Frames(() => Field<Text>(main, "m_MyInviteCode").text.Length > 0);
                Assert.Equal("IX" + ClientData.Instance.UserData.fuid, Field<Text>(main, "m_MyInviteCode").text);
                var rewards = Field<InviteCodeReward[]>(main, "m_Rewards");
                // The default record gives exactly one reward: the first slot is active with a
                // count of 20, and the second slot's root is hidden.
                Assert.True(Field<GameObject>(rewards[0], "m_Root").activeSelf);
                Assert.Equal("x20", Field<Text>(rewards[0], "m_Count").text);
                Assert.False(Field<GameObject>(rewards[1], "m_Root").activeSelf);
            });
        }

        [Fact]
        public void TheReportPagesRequestReachesTheServer()
        {
            JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                var page = Open<ReportMenuMain>("m_CustomerServiceButton", LobbyPage.Report);
                // Opening the report page alone must set the record's reports counter, and the web
                // view's cached URL must then point at report.php.
                Frames(() => me["reports"] != null);
                // the web view opens the page asked for
                Frames(() => Field<string>(Field<CommonWebViewPage>(page, "m_WebView"), "mCachedURL").Contains("report.php"));
            });
            // Checked after InLobby returns: one opening counts exactly one report.
            Assert.Equal(1, (int)me["reports"]);
        }

        [Fact]
        public void TheReportPageLeftBeforeItsRequestIsAnsweredOpensNoWebPage()
        {
            JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                var page = Open<ReportMenuMain>("m_CustomerServiceButton", LobbyPage.Report);
                // back to the menu at once, while the request is on its way
                GlobalBack.OnBack();
                // Back leaves the report page at once, before any answer.
                Assert.Equal(LobbyPage.PreferenceMenu, Ixvirex.Lobby.Instance.currentPage);
                // The request still reaches the server and counts a report.
                Frames(() => me["reports"] != null);
                // Thirty more frames give a late answer time to act; the cached URL staying empty
                // shows that the answer opens no page once the report page has been left.
                for (int i = 0; i < 30; i++) PlayerLoopDriver.Frame(Host.FrameTime);
                Assert.Equal(string.Empty, Field<string>(Field<CommonWebViewPage>(page, "m_WebView"), "mCachedURL"));
            });
        }

        [Fact]
        public void TheGuestAccountsBindingIsShownAndUnboundAndTheCancelledSignInsBindNothing()
        {
            JsonObject me = null;
            // The record gets a Facebook binding named fb-friend before the start, so the account
            // page opens with that row bound.
            InLobby(p => { me = p; p["bind"] = new JsonObject { ["fb"] = "fb-friend" }; }, info =>
            {
                var page = Open<AccountSetting>("m_AccountSettingButton", LobbyPage.AccountSetting);
                Assert.Equal(ClientData.Instance.UserData.userid, Field<Text>(page, "m_AccountID").text);
                // the guest id answer (do_guestID_info) names the record's Facebook binding
                object facebook = Field<object>(page, "m_Facebook");
                Assert.Equal("fb-friend", Field<Text>(facebook, "Account").text);
                // The account warning stays disabled while a binding exists.
                Assert.False(Field<Text>(page, "m_AccountStatus").enabled);
                // unbinding asks first; the server drops the binding and the account's warning shows
                var unbind = ClientData.Instance.WaitCommand("do_guestID_unbind");
                // Tapping the bound row first asks through WarningPanel; only its confirm sends
                // do_guestID_unbind.
                Field<Button>(facebook, "Button").onClick.Invoke();
                Assert.True(Shown(LobbyModal.Instance.WarningPanel));
                Tap(LobbyModal.Instance.WarningPanel, "m_ConfirmButton");
                Frames(() => unbind.IsDone);
                Assert.Equal("unbound", Message(LobbyModal.Instance.SystemMessageDialog));
                Assert.True(Field<Text>(page, "m_AccountStatus").enabled);
                // The server record's fb entry is gone after the answer.
                Assert.Null(me["bind"]["fb"]);

                // bind and switch go through the sign-ins, which cancel: nothing reaches the server
                var bind = ClientData.Instance.WaitCommand("do_guestID_bind");
                var change = ClientData.Instance.WaitCommand("do_guestID_switch");
                Field<Button>(facebook, "Button").onClick.Invoke();
                Field<Button>(Field<object>(page, "m_Google"), "Button").onClick.Invoke();
                Tap(page, "m_SwitchAccBtn");
                Assert.True(Shown(LobbyModal.Instance.SwitchAccPanel));
                Tap(LobbyModal.Instance.SwitchAccPanel, "m_FacebookBtn");
                Tap(LobbyModal.Instance.SwitchAccPanel, "m_GooglePlusBtn");
                for (int i = 0; i < 30; i++) PlayerLoopDriver.Frame(Host.FrameTime);
                Assert.False(bind.IsDone || change.IsDone);
                // The Facebook row keeps the unbound status text.
                Assert.Equal(Localization.Get("帳號設定/未綁定", "未綁定"), Field<Text>(facebook, "Status").text);
                // the sign-in form opens and sends nothing
                LobbyModal.Instance.SwitchAccPanel.Hide();
                GlobalBack.OnBack();
                Tap(UnityEngine.Object.FindObjectOfType<PreferenceMenuMain>(), "m_AuthenticateButton");
                Assert.Equal(LobbyPage.Authentication, Ixvirex.Lobby.Instance.currentPage);
                Assert.True(Shown(UnityEngine.Object.FindObjectOfType<AccountInfoMain>()));
            });
        }

        [Fact]
        public void GameSettingsAreKeptAndTheButtonsLayoutIsSaved()
        {
            // The current language is saved here and restored in finally, together with skill
            // button 1's default point, since both outlast the test.
            string language = PlayerPrefsManager.Localization.Value;
            try
            {
                InLobby(p => { }, info =>
                {
                    Open<GameSettingMain>("m_GameSettingButton", LobbyPage.GameSetting);
                    var main = UnityEngine.Object.FindObjectOfType<Ixvirex.UI.Common.SystemSettings.MainSettings>();
                    // the layout button leads to the battle buttons' layout; a skill button moved there is saved on confirm
                    Tap(main, "m_CustomizeGameUIButton");
                    Assert.Equal(LobbyPage.CustomizeGameUISettings, Ixvirex.Lobby.Instance.currentPage);
                    var layout = UnityEngine.Object.FindObjectOfType<CustomizeGameUISettings>();
                    Field<RectTransform[]>(layout, "m_SkillButtons")[0].anchoredPosition = new Vector2(-256, 144); // a quarter in from the left, three quarters up
                    // Confirming the layout brings up a system message whose confirm must also be
                    // tapped; the saved point is relative, so the moved button reads back as
                    // (0.25, 0.75).
                    Tap(layout, "m_ConfirmButton");
                    Tap(LobbyModal.Instance.SystemMessageDialog, "m_ConfirmButton");
                    Assert.Equal(new Vector2(0.25f, 0.75f), Ixvirex.Game.CustomizeGameUIModel.GetRelativePoint(Ixvirex.Game.CustomizeGameUIModel.ElementType.SkillButton1));
                    Assert.Equal(LobbyPage.GameSetting, Ixvirex.Lobby.Instance.currentPage);

                    // Music and aim assist are toggles, so after one tap each their expected
                    // values are the negations of what they held before.
                    bool music = PlayerPrefsManager.MusicActivated, aim = PlayerPrefsManager.AimAssistActivated;
                    Field<Button>(Field<object>(main, "m_Music"), "m_Button").onClick.Invoke();
                    Field<Button>(Field<object>(main, "m_AimAssist"), "m_Button").onClick.Invoke();
                    Field<Button[]>(Field<object>(main, "m_Performance"), "m_Buttons")[(int)SystemSettings.PerformanceType.Low].onClick.Invoke();
                    // The language tapped is whichever of en_us and zh_tw is not current, so the
                    // tap always changes it; the button index is the enum's value.
                    LanguageType other = language == LanguageType.en_us.ToString() ? LanguageType.zh_tw : LanguageType.en_us;
                    Field<Button[]>(Field<object>(main, "m_Language"), "m_Buttons")[(int)other].onClick.Invoke();
                    // The slider is set directly to 150, which must be stored as 150f.
                    Field<Slider>(Field<object>(main, "m_NormalSensitivity"), "m_Bar").value = 150;

                    // leaving the settings keeps them; the new language asks for a restart
                    GlobalBack.OnBack();
                    Assert.Equal(LobbyPage.PreferenceMenu, Ixvirex.Lobby.Instance.currentPage);
                    Assert.Equal(!music, PlayerPrefsManager.MusicActivated);
                    Assert.Equal(!aim, PlayerPrefsManager.AimAssistActivated);
                    Assert.Equal(SystemSettings.PerformanceType.Low, PlayerPrefsManager.PerformanceOption);
                    Assert.Equal(150f, PlayerPrefsManager.NormalSensitivity);
                    Assert.Equal(other.ToString(), PlayerPrefsManager.Localization.Value);
                    // The new language leaves a hint up, which is hidden before the lobby closes.
                    Assert.True(Hinted());
                    HintPanel.Hide();
                });
                // the next starts' launcher sets the low resolution from the screen's own size, each time the same
                int width = 0;
                // The first of two further starts only records Screen.width; the second requires
                // the same width.
                InLobby(p => { }, info => width = Screen.width);
                InLobby(p => { }, info => Assert.Equal(width, Screen.width));
            }
            finally
            {
                PlayerPrefsManager.Localization.Value = language;
                Ixvirex.Game.CustomizeGameUIModel.SaveRelativePoint(Ixvirex.Game.CustomizeGameUIModel.ElementType.SkillButton1, Ixvirex.Game.CustomizeGameUIModel.SkillButtonDefault1);
            }
        }

        [Fact]
        public void APurchaseOnTheTopUpPageStaysUnpaid()
        {
            JsonObject me = null;
            InLobby(p => me = p, info =>
            {
                int diamonds = ClientData.Instance.Diamond;
                // The top-up page opens through the main menu's purchase toggle.
                Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_PurchaseToggle").isOn = true;
                Assert.Equal(LobbyPage.Iap, Ixvirex.Lobby.Instance.currentPage);
                IapProductCell cell = Cell<IapProductCell>();
                var wait = ClientData.Instance.WaitCommand("begin_bill");
                Tap(cell, "m_BuyButton");
                Frames(() => wait.IsDone);
                // Buying the first cell's product ends in the unpaid message.
                Assert.Equal("unpaid", Message(LobbyModal.Instance.IapDialog));
                Assert.Equal(diamonds, ClientData.Instance.Diamond);
                // money[0] of the record is compared with ClientData.Diamond, so neither the
                // client's nor the server's diamond balance may move.
                Assert.Equal(diamonds, (int)me["user"]["money"][0]);
                // the diamond "+" opens the same page
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
                Tap(UnityEngine.Object.FindObjectOfType<MoneyInfoPanel>(), "m_DiamondButton");
                Assert.Equal(LobbyPage.Iap, Ixvirex.Lobby.Instance.currentPage);
            });
        }

        static BuyGoldPanel OpenGold()
        {
            // buy_gamoney_ask is awaited so the gold page holds its offer before the caller reads
            // its texts.
            var wait = ClientData.Instance.WaitCommand("buy_gamoney_ask");
            Tap(UnityEngine.Object.FindObjectOfType<MoneyInfoPanel>(), "m_GoldButton");
            Assert.Equal(LobbyPage.IapDiamondToGold, Ixvirex.Lobby.Instance.currentPage);
            Frames(() => wait.IsDone);
            return UnityEngine.Object.FindObjectOfType<BuyGoldPanel>();
        }

        [Fact]
        public void TheGoldPlusBuysGoldWithDiamonds()
        {
            InLobby(p => { }, info =>
            {
                int diamonds = ClientData.Instance.Diamond, gold = ClientData.Instance.Gold;
                var page = OpenGold();
                // The default offer is 1000 gold for 10 diamonds, and confirming must move exactly
                // those amounts: gold + 1000 and diamonds - 10.
                Assert.Equal("x1000", Field<Text>(page, "m_GoldText").text);
                Assert.Equal("x10", Field<Text>(page, "m_DiamondText").text);
                var wait = ClientData.Instance.WaitCommand("buy_gamoney");
                Tap(page, "m_ConfirmButton");
                Frames(() => wait.IsDone);
                Assert.Equal(Localization.Get("商店/購買成功"), Message(LobbyModal.Instance.SystemMessageDialog));
                Assert.Equal(gold + 1000, ClientData.Instance.Gold);
                Assert.Equal(diamonds - 10, ClientData.Instance.Diamond);
            });
        }

        [Fact]
        public void WithTooFewDiamondsTheGoldPageLeadsToTheTopUpPage()
        {
            // Five diamonds are fewer than the 10 the offer asks, so confirm goes to the top-up
            // page and the balance stays 5.
            InLobby(p => p["user"]["money"][0] = 5, info =>
            {
                var page = OpenGold();
                Tap(page, "m_ConfirmButton");
                Assert.Equal(LobbyPage.Iap, Ixvirex.Lobby.Instance.currentPage);
                Assert.Equal(5, ClientData.Instance.Diamond);
            });
        }
    }
}
