using System.Linq;
using System.Text.Json.Nodes;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>What a stage takes from the engine's part: the skill tree read from its table asset, the role model's animator.</summary>
    public class EngineJoinTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
        }

        /// <summary>The first stage of the first chapter, begun from the lobby with the role's learnt skills as given.</summary>
        static void Begin(params string[] _learnt)
        {
            SinglePlayTests.EnterWithHost();
            LobbyWorld.Server.Players.Change(LobbyWorld.Me, p => p["roles"]["ace"]["skill"] = new JsonArray(_learnt.Select(k => (JsonNode)new JsonObject { ["skill_id"] = k }).ToArray()));
            LobbyWorld.Request("get_player_initial_data");
            Undead.StartCo(SinglePlayHelper.Create(Data.Single_section_2.rawData.Values.First(s => s.關卡章 == 1 && s.關卡節 == 1)));
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
        }

        [Fact]
        public void TheSkillLearntAlongTheRolesSkillTreeIsTheOneTheStageGives()
        {
            Begin("ace_2");
            Assert.Equal(new[] { "2", null, null }, ClientData.Instance.GameRoom.GetMySkillList());
        }

        [Fact]
        public void TheFireButtonShootsOnceTheRoleModelTakesItsFirePose()
        {
            Begin("ace_1");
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
        }
    }
}
