/*
 * Holds the Musashi skill tasks. Skill_SwordWind casts a skill 0.2 ahead of the main transform,
 * with its rotation, and succeeds at once. Two conditions decide whether to cast:
 * DashAttackTrigger reuses ChargeAttackTrigger's ray test unchanged. SwordWindTrigger requires
 * both of this bot's transforms to be within range and both rays to be free of skill obstacles.
 * Both conditions read the range once in OnAwake and look up the target from DetectedID on each
 * tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Musashi專用")]
    [TaskDescription("夜叉鴉")]
    public class Skill_SwordWind : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedString SkillID;

        public override TaskStatus OnUpdate()
        {
            var mainTrans = MyMainTrans.Value;
            var pos = mainTrans.position + mainTrans.forward * 0.2f;
            var rot = mainTrans.rotation;

            var data = new UseSkillData
            {
                User = RID.Value,
                SkItemID = RidManager.GetSerialRID(RID.Value),
                Pos = pos,
                Rot = rot,
                SkillID = SkillID.Value,
                WeaponIndex = 0,
            };
            SkillManager.Instance.UseSkill(data);
            return TaskStatus.Success;
        }
    }

    [TaskCategory("單人Bot對戰/Musashi專用")]
    [TaskDescription("是否發動Musashi技能")]
    public class DashAttackTrigger : ChargeAttackTrigger
    {
	
    }

    /// <summary>
    /// Passes only when the target is within the skill's table length and neither ray toward it
    /// hits anything on the skill obstacle layer.
    /// </summary>
    [TaskCategory("單人Bot對戰/Musashi專用")]
    [TaskDescription("是否發動Musashi技能")]
    public class SwordWindTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedString SkillID;
        public SharedInt DetectedID;
        public SharedFloat TargetDistance;

        /// <summary>
        /// Holds the table's 影響長度 value, cached once when the task wakes, so SkillID must be set by
        /// then.
        /// </summary>
        private float mMaxRange;

        public override void OnAwake()
        {
            var table = Data.CharacterSkill[SkillID.Value];
            mMaxRange = table.影響長度;
        }

        public override TaskStatus OnUpdate()
        {
            IBotData targetPlayer;
            // An unknown target ID fails before any distance or ray test.
            if (!BotManager.BotDatas.TryGetValue(DetectedID.Value, out targetPlayer))
            {
                return TaskStatus.Failure;
            }

            return IsWithinSight(targetPlayer)
                ? TaskStatus.Success
                : TaskStatus.Failure;
        }

        private bool IsWithinSight(IBotData _target)
        {
            // leftTrans is the body and rightTrans the main transform, so the two rays start from
            // the same points as in ChargeAttackTrigger.
            var leftTrans = MyBodyTrans.Value;
            var rightTrans = MyMainTrans.Value;
            var targetTrans = _target.Body;

            RaycastHit hitInfo;
            // Both transforms must be in range. For example, with mMaxRange 5, a body 4 away and a
            // main transform 5.5 away fails.
            if (Vector3.Distance(leftTrans.position, targetTrans.position) > mMaxRange || Vector3.Distance(rightTrans.position, targetTrans.position) > mMaxRange)
            {
                return false;
            }

            // Any hit, including the target's own collider, counts as blocked. The ray length is
            // capped at the table length; a target beyond it fails the check above.
            if (Physics.Raycast(leftTrans.position, targetTrans.position - leftTrans.position, out hitInfo, mMaxRange, (int)global::LayerManager.SkillObstacleLayer))
            {
                return false;
            }

            if (Physics.Raycast(rightTrans.position, targetTrans.position - rightTrans.position, out hitInfo, mMaxRange, (int)global::LayerManager.SkillObstacleLayer))
            {
                return false;
            }

            return true;
        }
    }
}
