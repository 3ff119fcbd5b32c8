using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>What a stage takes from its map scene: the item points and the pickups put on them.</summary>
    public class MapSceneTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        [Fact]
        public void TheStagesItemPointsOpenAtItsEndAndAPickupGivesTheDropTablesMedKit()
        {
            SinglePlayTests.EnterWithHost();
            LobbyWorld.Request("get_player_initial_data");
            Undead.StartCo(SinglePlayHelper.Create(Data.Single_section_2.rawData.Values.First(s => s.關卡章 == 1 && s.關卡節 == 1)));
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
            // each point of the map holds a closed pickup while the stage runs
            MapItem[] items = ItemPointManager.Instance.ItemDict.Values.ToArray();
            Assert.Equal(4, items.Length);
            Assert.All(items, i => Assert.False(i.gameObject.activeSelf));
            // the stage ends: every point opens, and the player walking into one takes what the drop table gives
            StageTimer.TimeModel.Reset(0.1f);
            LobbyWorld.RunUntil(() => items.All(i => i.gameObject.activeSelf), 20000);
            Collider player = CharacterStatus.Instance.GetLocalPlayer().GetComponent<Collider>();
            items[0].gameObject.SendMessage("OnTriggerEnter", player);
            Assert.Equal(1, MonoSingletonBase<ItemManager>.Instance.MedKitNum);
            LobbyWorld.RunUntil(() => !items[0].gameObject.activeSelf, 5000);
            Assert.True(items[1].gameObject.activeSelf);
        }
    }
}
