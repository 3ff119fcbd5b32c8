/*
 * Behavior-tree condition that passes when the bot in DetectedID can be reached by a straight ray
 * from either of this bot's two transforms within the skill's table length. OnAwake caches that
 * length once from Data.CharacterSkill, so SkillID must be set before the tree wakes. OnUpdate
 * then looks up the target in BotManager.BotDatas and calls IsWithinSight.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/共用技能")]
    [TaskDescription("是否發動衝刺技能")]
    public class ChargeAttackTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedString SkillID;
        public SharedInt DetectedID;
        public SharedFloat TargetDistance;

        protected float mMaxRange;

        public override void OnAwake()
        {
            var table = Data.CharacterSkill[SkillID.Value];
            mMaxRange = table.影響長度;
        }

        public override TaskStatus OnUpdate()
        {
            IBotData targetPlayer;
            // An ID with no entry in BotDatas fails without casting any ray.
            if (!BotManager.BotDatas.TryGetValue(DetectedID.Value, out targetPlayer))
            {
                return TaskStatus.Failure;
            }

            return IsWithinSight(targetPlayer)
                ? TaskStatus.Success
                : TaskStatus.Failure;
        }

        /// <summary>
        /// DashAttackTrigger inherits this method unchanged. The body ray is tried first, and the
        /// main ray only if the body ray misses, so either line of sight is enough. Each ray stops
        /// at mMaxRange, so a target farther than the table length fails. A nearer obstacle
        /// collider also ends the ray before it reaches the target.
        /// </summary>
        protected virtual bool IsWithinSight(IBotData _target)
        {
            var bodyTrans = MyBodyTrans.Value;
            var mainTrans = MyMainTrans.Value;
            var targetTrans = _target.Body;
            var targetRoot = _target.Root;

            RaycastHit hitInfo;
            // The rays also meet the target's own layer. A ray counts as a hit on the target only
            // when the collider it hits belongs to the target's Root object.
            if (Physics.Raycast(bodyTrans.position, targetTrans.position - bodyTrans.position, out hitInfo, mMaxRange, (int)global::LayerManager.SkillObstacleLayer | (1 << targetRoot.layer))
                && (hitInfo.collider.gameObject == targetRoot))
            {
                return true;
            }

            if (Physics.Raycast(mainTrans.position, targetTrans.position - mainTrans.position, out hitInfo, mMaxRange, (int)global::LayerManager.SkillObstacleLayer | (1 << targetRoot.layer))
                && (hitInfo.collider.gameObject == targetRoot))
            {
                return true;
            }

            return false;
        }
    }
}
