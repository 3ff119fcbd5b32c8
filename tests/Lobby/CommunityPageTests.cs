using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Leaderboard;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The community pages (hub, leaderboard, friends, mail, profile) tapped through in the lobby the start opens (issue 21).</summary>
    public class CommunityPageTests
    {
        /// <summary>Another player's record on the lobby's server, named.</summary>
        static JsonObject Other(string _name)
        {
            var other = Server.Players.Find("other-" + _name, File.ReadAllText(Path.Combine(Server.DataDir, "new_player.json")));
            Server.Players.Change(other, p => p["user"]["name"] = _name);
            return other;
        }

        /// <summary>The main menu's community toggle opens the hub; its button of that name opens its page.</summary>
        static void FromHub(string _button, LobbyPage _page)
        {
            Field<ToggleEx>(UnityEngine.Object.FindObjectOfType<MainMenuPanel>(), "m_CommunityToggle").isOn = true;
            Assert.Equal(LobbyPage.Company, Ixvirex.Lobby.Instance.currentPage);
            Field<Button>(UnityEngine.Object.FindObjectOfType<CommunityPanel>(), _button).onClick.Invoke();
            Assert.Equal(_page, Ixvirex.Lobby.Instance.currentPage);
        }

        static T Active<T>(Func<T, bool> _match) where T : Component
        {
            T found = null;
            Frames(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && _match(c))) != null);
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
                Other("Wolf3");
                FromHub("m_RankingButton", LobbyPage.CommunityRanking);
                var wolf = Active<LeaderboardRankCellView>(c => RankName(c) == "Wolf3");
                Field<Button>(wolf, "m_InfoButton").onClick.Invoke();
                Frames(() => Ixvirex.Lobby.Instance.currentPage == LobbyPage.PlayerInfo);
                var profile = UnityEngine.Object.FindObjectOfType<PlayerInfoMain>();
                object texts = Field<object>(profile, "m_Texts");
                Assert.Equal("Wolf3", ((Text)texts.GetType().GetField("Name").GetValue(texts)).text);
                Ixvirex.GlobalBack.OnBack();
                Assert.Equal(LobbyPage.CommunityRanking, Ixvirex.Lobby.Instance.currentPage);
            });
        }
    
        [Fact]
        public void TheNextTierIsAskedOfTheServerAndListed()
        {
            // the list menu's next button pages from the player's tier (bronze) to silver, which is fetched on its own
            InLobby(p => { }, info =>
            {
                Server.Players.Change(Other("Puma9"), p => { p["rank"]["group"] = 2; p["rank"]["score"] = 420; return 0; });
                var list = ClientData.Instance.WaitCommand("ranking_list");
                FromHub("m_RankingButton", LobbyPage.CommunityRanking);
                Frames(() => list.IsDone);
                var wait = ClientData.Instance.WaitCommand("ranking_list_by_group");
                Field<Button>(Field<LeaderboardListMenu>(Field<LeaderboardListPanel>(UnityEngine.Object.FindObjectOfType<LeaderboardMain>(), "m_ListPanel"), "m_ListMenu"), "m_NextButton").onClick.Invoke();
                Frames(() => wait.IsDone);
                var puma = Active<LeaderboardRankCellView>(c => RankName(c) == "Puma9");
                Assert.Equal("420", Field<Text>(puma, "m_Score").text);
                Assert.Equal(RankGroupType.Silver, LeaderboardRankModel.Instance.CurrentGroupPage);
            });
        }
    }
}
