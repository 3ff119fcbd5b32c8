using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using Ixvirex.UI.LevelUp;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A PvP game's end (its result panel, the reward page, the role's level-up, back to the lobby) and its battle items, this player against a second one.</summary>
    public class PvpEndTests
    {
        [Fact]
        public void TheResultPanelShowsTheServersResultAndItsRewardPageLeadsBackToTheLobby()
        {
            InLobby(p => { }, info =>
            {
                using (var peer = new Peer("Wren9"))
                {
                    BattleEventTests.Shoot(peer, BattleEventTests.Fight(GameMode.Assault, peer));
                    LobbyWorld.RunUntil(() => UIManager.Instance.ScoreUI.MyTeamScore == 1);
                    MultiPlayTests.TimeUp();
                    // the final board: this side won, as the server's final says, with this player's kill
                    Assert.Equal(1, ClientData.Instance.Final.personal.data.Single(p => p.who == ClientData.Instance.GameRoom.Rid).kills);
                    ResultPanel panel = UIManager.Instance.ResultPanel;
                    LobbyWorld.RunUntil(() => ((CanvasGroup)Field<object>(panel, "m_CanvasGroup")).interactable, 20000);
                    Assert.Equal(ResultPanel.GameResult.Win, (ResultPanel.GameResult)Field<object>(panel, "mGameResult"));
                    // its confirm opens the reward page with the server's pay; that page's button leads to the lobby
                    ((UnityEngine.UI.Button)Field<object>(panel, "m_ConfirmButton")).onClick.Invoke();
                    object reward = Field<object>(panel, "m_RewardUI"), buttons = Field<object>(reward, "m_Buttons"), texts = Field<object>(reward, "m_Texts");
                    var back = (UnityEngine.UI.Button)Field<object>(buttons, "BackLobby");
                    LobbyWorld.RunUntil(() => back.gameObject.activeSelf, 20000);
                    Assert.Equal("50", ((UnityEngine.UI.Text)Field<object>(texts, "Money")).text);
                    Assert.Equal("20", ((UnityEngine.UI.Text)Field<object>(texts, "RoleExp")).text);
                    back.onClick.Invoke();
                    LobbyWorld.RunUntil(() => Application.loadedLevelName == "Lobby2" && Ixvirex.Lobby.Instance != null, 20000);
                    Assert.Equal(LobbyPage.Main, Ixvirex.Lobby.Instance.currentPage);
                }
            });
        }

        [Fact]
        public void PlayingAgainFromTheRewardPageOpensARoomOfTheModeThatStartsAgain()
        {
            // a room alone is matched after its wait; the reward page's "play again" goes back to the room page (retry_game)
            InLobby(p => { }, info =>
            {
                MultiPlayTests.Room(GameMode.Occupy);
                MultiPlayTests.Start();
                MultiPlayTests.UntilBegin();
                MultiPlayTests.TimeUp();
                ResultPanel panel = UIManager.Instance.ResultPanel;
                LobbyWorld.RunUntil(() => ((CanvasGroup)Field<object>(panel, "m_CanvasGroup")).interactable, 20000);
                string retried = null;
                ClientData.Instance.WaitCommand("retry_game").Event_OnDone += (c, v) => retried = v;
                ((UnityEngine.UI.Button)Field<object>(panel, "m_ConfirmButton")).onClick.Invoke();
                var again = (UnityEngine.UI.Button)Field<object>(Field<object>(Field<object>(Field<object>(panel, "m_RewardUI"), "m_Buttons"), "TryAgain"), "m_Button");
                LobbyWorld.RunUntil(() => again.gameObject.activeSelf, 20000);
                again.onClick.Invoke();
                LobbyWorld.RunUntil(() => retried != null && TeamInfo.Instance.TeamSize == 1, 20000);
                Assert.Contains("\"result\":1", retried);
                Assert.Equal(LobbyPage.GameSelectRole, Ixvirex.Lobby.Instance.currentPage);
                // the room's start: it waits for an opponent of its mode again
                MultiPlayTests.Start();
            });
        }

        [Fact]
        public void AGameThatLiftsTheRolesLevelShowsTheRolesLevelUpAndTheLobbyHasTheNewLevel()
        {
            // each role near its next level: the room's role is the one last used on this device (another test may choose the second)
            InLobby(p => { foreach (var role in p["roles"].AsObject()) role.Value["exp"] = 90; }, info =>
            {
                using (var peer = new Peer("Lark10"))
                {
                    BattleEventTests.Fight(GameMode.Assault, peer);
                    string played = ClientData.Instance.GameRoom.RoleInfo[ClientData.Instance.GameRoom.Rid].RoleList[0];
                    MultiPlayTests.TimeUp();
                    // the role's page of the level-up notice after the board: level 1 to 2 (character_rank), its hp with it
                    LobbyWorld.RunUntil(() => Object.FindObjectOfType<LevelUp_Role>() != null && ((GameObject)Field<object>(Object.FindObjectOfType<LevelUp_Role>(), "m_Root")).activeSelf, 20000);
                    Assert.Equal(new[] { 1, 2 }, ClientData.Instance.LevelUP.role.level);
                    Assert.Equal(new[] { 1000, 1034 }, ClientData.Instance.LevelUP.role.hp);
                    Assert.Null(ClientData.Instance.LevelUP.user);
                    // the player's data fetched after the board carries the role's new level
                    LobbyWorld.RunUntil(() => ClientData.Instance.Roles[played].Level == 2, 20000);
                    Assert.Equal(110, ClientData.Instance.Roles[played].Exp);
                }
            });
        }

        /// <summary>The med packs (item 80025) in this player's record on the server.</summary>
        [Fact]
        public void AMedPackBroughtAlongHealsThroughTheServerTheOtherPlayerSeesItAndOneBoughtOnTheSpotFollows()
        {
            InLobby(p => p["backpack"]["9"] = JsonNode.Parse("{\"item_type\":[10,1],\"item_id\":\"80025\",\"item_num\":1,\"ctime\":0,\"left_type\":0,\"left_time\":0}"), info =>
            {
                int diamonds = (int)MultiPlayTests.Me()["user"]["money"][0];
                using (var peer = new Peer("Mole11"))
                {
                    int foe = BattleEventTests.Fight(GameMode.Assault, peer), me = ClientData.Instance.GameRoom.Rid;
                    Assert.Equal(1, ItemManager.Instance.MedKitNum);
                    // the peer's gun takes hp off this player
                    string gun = (string)peer.Record["backpack"][(string)peer.Record["roles"]["ace"]["gun"]]["item_id"];
                    peer.Send("hit {\"who\":" + foe + ",\"item\":\"" + gun + "\",\"hits\":[" + me + "]}");
                    LobbyWorld.RunUntil(() => BattleEventTests.Hp(me) < 1000 && BattleEventTests.Hp(me) > 0);
                    int hurt = BattleEventTests.Hp(me);
                    // the med pack: the use goes to the room, its buff's heal comes back as hp, and it leaves the backpack
                    var medButton = (UnityEngine.UI.Button)Field<object>(Field<object>(Object.FindObjectOfType<GameItemUI>(), "m_MedPackButton"), "mNormalButton");
                    medButton.onClick.Invoke();
                    Assert.Equal(me, (int)peer.Wait("useItem")["rid"]);
                    LobbyWorld.RunUntil(() => BattleEventTests.Hp(me) == System.Math.Min(1000, hurt + 300));
                    Assert.Equal(0, ItemManager.Instance.MedKitNum);
                    Assert.Equal(0, StageItemTests.MedPacks(MultiPlayTests.Me()));
                    // none left: once its wait is over the button offers one for diamonds, bought into the battle's stock and used as well
                    float ready = Time.time + 1.1f;
                    LobbyWorld.RunUntil(() => Time.time > ready);
                    medButton.onClick.Invoke();
                    object hud = Object.FindObjectOfType<GameItemUI>();
                    ((UnityEngine.UI.Button)Field<object>(Field<object>(hud, "m_BuyCheck"), "m_BuyButton")).onClick.Invoke();
                    LobbyWorld.RunUntil(() => ItemManager.Instance.MedKitNum == 1);
                    Assert.Equal(diamonds - 10, (int)MultiPlayTests.Me()["user"]["money"][0]);
                    medButton.onClick.Invoke();
                    Assert.Equal(me, (int)peer.Wait("useItem")["rid"]);
                    LobbyWorld.RunUntil(() => StageItemTests.MedPacks(MultiPlayTests.Me()) == 0 && ItemManager.Instance.MedKitNum == 0);
                }
            });
        }
    }
}
