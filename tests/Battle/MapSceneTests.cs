using System.Linq;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>What a stage takes from its map scene: the item points and the pickups put on them.</summary>
    public class MapSceneTests
    {
        [Fact]
        public void TheStagesItemPointsOpenAtItsEndAndAPickupGivesTheDropTablesMedKit()
        {
            InLobby(p => { }, info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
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
            });
        }
    }
}
