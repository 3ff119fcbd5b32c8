using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>What a stage takes from the engine's part: the skill tree read from its table asset, the role model's animator.</summary>
    public class EngineJoinTests
    {
        /// <summary>The first stage of the first chapter, begun from the chapter page with the role's learnt skills as given.</summary>
        static void Begin(string _learnt, System.Action _play)
        {
            InLobby(p => p["roles"]["ace"]["skill"] = new JsonArray(new JsonObject { ["skill_id"] = _learnt }), info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                _play();
            });
        }

        [Fact]
        public void TheSkillLearntAlongTheRolesSkillTreeIsTheOneTheStageGives()
        {
            Begin("ace_2", () => Assert.Equal(new[] { "2", null, null }, ClientData.Instance.GameRoom.GetMySkillList()));
        }

        [Fact]
        public void TheFireButtonShootsOnceTheRoleModelTakesItsFirePose()
        {
            Begin("ace_1", () =>
            {
                var attack = MonoSingletonBase<AttackManager>.Instance;
                int shots = 0;
                System.Action<int> onShoot = rid => shots++;
                AttackManager.Event_SomebodyShoot += onShoot;
                try
                {
                    attack.ButtonFire();
                    LobbyWorld.RunUntil(() => shots > 0, 5000);
                    Assert.Equal(AttackManager.AttackStatus.PoseReady, attack.AttackState);
                }
                finally
                {
                    attack.ButtonStopFire();
                    AttackManager.Event_SomebodyShoot -= onShoot;
                }
            });
        }
    }
}
