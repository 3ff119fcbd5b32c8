using System;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The settings menu's pages and the payment pages, tapped through in the lobby the start opens (issue 22).</summary>
    public class SettingsPagesTests
    {
        static void Tap(object _page, string _button)
        {
            Field<Button>(_page, _button).onClick.Invoke();
        }

        /// <summary>The main menu's settings button, then the menu's entry.</summary>
        static T Open<T>(string _entry, LobbyPage _page) where T : Component
        {
            UnityEngine.Object.FindObjectOfType<MainMenuPanel>().transform.Find("OptionButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(LobbyPage.PreferenceMenu, Ixvirex.Lobby.Instance.currentPage);
            Tap(UnityEngine.Object.FindObjectOfType<PreferenceMenuMain>(), _entry);
            Assert.Equal(_page, Ixvirex.Lobby.Instance.currentPage);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        static bool Hinted()
        {
            return HintPanel.Instance != null && Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable;
        }

        static void SendSerialCode(AwardReceiptMain _page, string _code)
        {
            var wait = ClientData.Instance.WaitCommand("serial_code_to_reward");
            Field<InputField>(_page, "m_InputField").text = _code;
            Tap(_page, "m_Confirm");
            Frames(() => wait.IsDone);
        }

        [Fact]
        public void ASerialCodeGivesItsRewardOnceAndAnUnknownOneItsError()
        {
            InLobby(p => { }, info =>
            {
                var page = Open<AwardReceiptMain>("m_RewardSNButton", LobbyPage.AwardReceipt);
                int before = ClientData.Instance.GetItemCountInBackpack("80005");
                SendSerialCode(page, "welcome");
                Frames(() => Field<Canvas>(LobbyModal.Instance.RewardItemsDialog, "m_Canvas").enabled);
                Frames(() => ClientData.Instance.GetItemCountInBackpack("80005") == before + 5);

                SendSerialCode(page, "welcome");
                Frames(Hinted);
                HintPanel.Hide();
                SendSerialCode(page, "nothing");
                Frames(Hinted);
                Assert.Equal(before + 5, ClientData.Instance.GetItemCountInBackpack("80005"));
            });
        }

        [Fact]
        public void TheServersDebugCodeShowsTheDebugWindowWhosePagesShowTheLog()
        {
            InLobby(p => Server.DebugCode = "OPENDEBUG", info =>
            {
                var page = Open<AwardReceiptMain>("m_RewardSNButton", LobbyPage.AwardReceipt);
                SendSerialCode(page, "opendebug");
                Assert.True(DebuggerUI.Singleton.SwitchingBtnVisible);
                Field<Button>(DebuggerUI.Singleton, "m_SwitchingBtn").onClick.Invoke();
                var pages = Field<FunctionUIBase[]>(DebuggerUI.Singleton, "m_Pages");
                Assert.True(pages[0].gameObject.activeInHierarchy);
                PlayerLoopDriver.Frame(Host.FrameTime);
                // the function list's first button opens the log viewer, whose rows show the game's log
                Field<Button[]>(pages[0], "m_FunctionBtns")[0].onClick.Invoke();
                Assert.True(pages[1].gameObject.activeInHierarchy && !pages[0].gameObject.activeInHierarchy);
                Text row = null;
                Frames(() => (row = Array.Find(pages[1].GetComponentsInChildren<LogUnitUI>(), u => u.Data != null)?.GetComponentInChildren<Text>()) != null);
                Assert.NotEmpty(row.text);
            });
        }
    }
}
