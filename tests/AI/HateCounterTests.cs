/*
 * Runs a HateCounter task inside a real behaviour tree and feeds it hits through BotManager to see
 * which attacker it marks. The monster datas are registered first. The tree is then enabled and
 * stepped one frame to start the task, and only after that are damages reported, so the task is
 * live when they arrive.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Ixvirex;
using Ixvirex.AI;
using Ixvirex.AI.Bots.Behavior;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.AI
{
    /// <summary>A bot's HateCounter task, ticked in a behaviour tree, picks whom to go after.</summary>
    [Collection("Engine")]
    public class HateCounterTests
    {
        /// <summary>Keeps the tree running, as the bot's tree does around its monitors.</summary>
        private class KeepRunning : Decorator
        {
            /// <summary>
            /// Whatever the child returns, the decorator reports Running, so the tree never
            /// completes and the task stays active.
            /// </summary>
            public override TaskStatus OverrideStatus(TaskStatus status) { return TaskStatus.Running; }
        }

        [Fact]
        public void BotTargetsTheFoeThatHurtItMost()
        {
            // Ids 111 and 112 share team 1; ids 211 and 212 are team 2.
            BotManager.CombineMonsterDatas(new Dictionary<int, IBotData>
            {
                { 111, Monster(111, 1) }, { 112, Monster(112, 1) }, { 211, Monster(211, 2) }, { 212, Monster(212, 2) },
            });
            // Both shared variables start at 0, an id no registered monster has.
            var task = new HateCounter { RID = 111, HateID = 0, LatestAttackerID = 0 };
            var tree = new GameObject("bot_111").AddComponent<BehaviorTree>();
            var root = new KeepRunning();
            root.Children.Add(task);
            tree.GetBehaviorSource().RootTask = root;
            tree.EnableBehavior();
            PlayerLoopDriver.Frame(0.1f);

            BotManager.Damage(211, 111, -10f);
            // Amounts are negative HP changes. 212's single 30 outweighs 211's 10 and later 5 (15
            // in all), so 212 becomes the target, while 211, the last foe to hit 111, is the
            // latest attacker.
            BotManager.Damage(212, 111, -30f);
            BotManager.Damage(112, 111, -50f);   // a team mate: no hate
            BotManager.Damage(211, 111, -5f);
            BotManager.Damage(212, 112, -99f);   // another bot was hit

            Assert.Equal(212, task.HateID.Value);
            Assert.Equal(211, task.LatestAttackerID.Value);
        }

        /// <summary>
        /// Builds a live monster: the model child carries the reference points, HP is capped at
        /// 100, and Respawn brings the core up before it is wrapped as AI data.
        /// </summary>
        private static MonsterAIData Monster(int rid, int team)
        {
            var root = new GameObject("monster_" + rid);
            var model = new GameObject("model");
            model.transform.parent = root.transform;
            var core = new MonsterCore(rid, "m1", team);
            core.SetReferencePoints(root.transform, model.AddComponent<MonsterReferencePoints>());
            core.SetMaxHP(100f);
            core.Respawn();
            return new MonsterAIData(core);
        }
    }
}
