using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using Ixvirex.Networking;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Information;
using Ixvirex.UI.Lobby.Mission;
using Ixvirex.UI.Lobby.Mission.DailyMission;
using Ixvirex.UI.Lobby.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Start
{
    /// <summary>A lobby job from the lobby the start opens: the host's lobby scene, the stand-in server in-process.</summary>
    public class LobbyJobsTests
    {
        /// <summary>Claims the first finished mission's reward on the mission list page.</summary>
        static void ClaimFinishedMission()
        {
            Assert.Equal(LobbyPage.MissionList, Ixvirex.Lobby.Instance.currentPage);
            MissionListCellView cell = Cell<MissionListCellView>();
            var wait = ClientData.Instance.WaitCommand("get_mission_reward");
            Field<Button>(cell, "m_Button").onClick.Invoke();
            Frames(() => wait.IsDone);
        }

        /// <summary>The reply hides the loading overlay, and no retry dialog opens once its timeout (15 s) has passed.</summary>
        static void OverlayGoesWithoutRetry()
        {
            Frames(() => !Field<Canvas>(LobbyModal.Instance.LoadingModal, "m_Canvas").enabled);
            for (int i = 0; i < 17 * 30; i++) PlayerLoopDriver.Frame(Host.FrameTime);
            Assert.False(Field<Canvas>(LobbyModal.Instance.LoadingModal, "m_Canvas").enabled);
            Assert.Null(Field<ConnectionRetry.EventHandler>(LobbyModal.Instance.ConnectionRetry, "mCurrentHandler"));
        }

        [Fact]
        public void AFinishedMissionsRewardIsTakenFromTheLobbyTheStartOpens()
        {
            // the information panel's mission button opens the daily missions; the finished one's button takes its reward
            InLobby(p => p["mission"]["1"]["progress"] = 1, info =>
            {
                Field<Button>(info, "m_MissionListButton").onClick.Invoke();
                ClaimFinishedMission();
            });

            Assert.Equal(MissionState.GotReward, ClientData.Instance.Missions["1"].State);
            Assert.Equal(1, ClientData.Instance.GetItemCountInBackpack("80005"));
        }

        [Fact]
        public void AnOpenBattleMissionsButtonLeadsToTheBattlePages()
        {
            // the daily mission not done yet: its button goes where a battle is fought, the single-player role page
            InLobby(p => { }, info =>
            {
                Field<Button>(info, "m_MissionListButton").onClick.Invoke();
                Field<Button>(Cell<MissionListCellView>(), "m_Button").onClick.Invoke();
                Assert.Equal(LobbyPage.SinglePlayRole, Ixvirex.Lobby.Instance.currentPage);
            });
        }

        [Fact]
        public void TheMissionHubsClaimShowsTheRewardDialog()
        {
            // the main menu's mission toggle opens the hub, its daily button the list; the claim's rewards fill the dialog's row
            InLobby(p => p["mission"]["1"]["progress"] = 1, info =>
            {
                Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_MissionToggle").isOn = true;
                Assert.Equal(LobbyPage.Mission, Ixvirex.Lobby.Instance.currentPage);
                Field<Button>(UnityEngine.Object.FindObjectOfType<MissionPanel>(), "m_DailyMissionButton").onClick.Invoke();
                ClaimFinishedMission();
                RewardItemCell row = Cell<RewardItemCell>();
                Assert.True(Field<Canvas>(LobbyModal.Instance.RewardItemsDialog, "m_Canvas").enabled);
                Assert.Equal("80005", row.CellDataList[0].Id);
                Assert.Equal(1, row.CellDataList[0].Count);
            });
        }

        [Fact]
        public void DailyCheckInRunsFromTheAttendancePage()
        {
            // the information panel's daily login button opens the attendance page; today's cell plays its got animation,
            // whose end sends the check-in; the reward's dialog shows it and the loading overlay goes
            int before = -1;
            InLobby(p => { }, info =>
            {
                before = ClientData.Instance.GetItemCountInBackpack("80005");
                var wait = ClientData.Instance.WaitCommand("daily_check_in");
                Field<Button>(info, "m_DailyLoginRewardButton").onClick.Invoke();
                Assert.Equal(LobbyPage.Attendance, Ixvirex.Lobby.Instance.currentPage);
                Frames(() => wait.IsDone);
                Assert.True(Field<Canvas>(LobbyModal.Instance.DailyLoginRewardModal, "m_Canvas").enabled);
                OverlayGoesWithoutRetry();
            });

            Assert.False(ClientData.Instance.ChekInAvailable);
            Assert.Equal(before + 1, ClientData.Instance.GetItemCountInBackpack("80005"));
        }

        [Fact]
        public void AStoreBuyRunsFromTheStorePages()
        {
            // the main menu's store toggle opens the categories, the consumables button their list; an item's plan is bought
            // in the purchase dialog; the loading overlay goes with the answer
            InLobby(p => { }, info =>
            {
                int before = ClientData.Instance.GetItemCountInBackpack("80005"), gold = ClientData.Instance.Gold;
                Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_StoreToggle").isOn = true;
                Assert.Equal(LobbyPage.Store, Ixvirex.Lobby.Instance.currentPage);
                Field<Button>(UnityEngine.Object.FindObjectOfType<StoreCategoryPanel>(), "m_ConsumableButton").onClick.Invoke();
                Assert.Equal(LobbyPage.StoreMallItem, Ixvirex.Lobby.Instance.currentPage);
                StoreItemListCell row = Cell<StoreItemListCell>();
                object item = Field<Array>(row, "m_StoreItems").GetValue(0);
                ((Button)item.GetType().GetField("Button").GetValue(item)).onClick.Invoke();
                var wait = ClientData.Instance.WaitCommand("mall_buy");
                Field<Button>(LobbyModal.Instance.PurchaseItemModal, "m_ConfirmButton").onClick.Invoke();
                Frames(() => wait.IsDone);
                Assert.Equal(before + 1, ClientData.Instance.GetItemCountInBackpack("80005"));
                Assert.Equal(gold - 100, ClientData.Instance.Gold);
                OverlayGoesWithoutRetry();
            });
        }
    }
}
