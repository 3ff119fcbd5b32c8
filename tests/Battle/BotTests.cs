using System.Linq;
using Ixvirex.AI.Bots;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>The bots that fill a single-player stage, through BotManager and their behaviour trees in the player loop.</summary>
    public class BotTests
    {
        [Fact]
        public void TheStagesFoeBotSpawnsAndItsTreeFollowsItsHealth()
        {
            InLobby(p => { }, info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                // the stage's foe group holds one bot that must appear: it takes the first foe seat
                Assert.True(BotManager.IsAI(5));
                Assert.Equal(new[] { 5 }, BotManager.Team2Datas.Select(b => b.RID));
                var tree = GameObject.Find("bot_5").GetComponentInChildren<ParamAdapter>(true).BehaviorSource;
                System.Func<float> treeHP = () => System.Convert.ToSingle(tree.GetVariable("CurrentHP").GetValue());
                LobbyWorld.RunUntil(() => treeHP() == BotManager.BotDatas[5].HP);
                float full = treeHP();
                // the target is in the table and past its start-up protection
                LobbyWorld.RunUntil(() => CharacterStatus.Instance.IsPlayerAlive(5) && !CharacterStatus.Instance.IsInvincible(5));
                // the player's shots from the HUD take its health: the bot's tree reads it on its next tick
                StageHudTests.Fire(() => treeHP() < full);
                LobbyWorld.RunUntil(() => treeHP() == BotManager.BotDatas[5].HP);
                Assert.True(treeHP() < full);
            });
        }
    }
}
