/*
 * Condition that decides whether the bot may fire its beam skill. It fails while the bot is in
 * either Against pose, when the detected ID is not in BotManager.BotDatas, or when the target is
 * out of reach or blocked, and it succeeds otherwise. The reach is read once from the skill table
 * in OnAwake, and OnUpdate runs the per-tick checks through IsWithinSight.
 */
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 是否發動冰霜射線
    /// </summary>
    [TaskDescription("是否發動冰霜射線")]
    [TaskCategory("單人Bot對戰/Fox專用")]    
    public class FrozenShotTrigger : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedTransform MyBodyTrans;
        public SharedRolePoseType CurrentPose;
        public SharedString SkillID;
        public SharedInt DetectedID;
        public SharedFloat TargetDistance;
        /// <summary>
        /// Maximum reach, read once from the table's 影響長度 field. Both distance checks and both ray
        /// lengths use it.
        /// </summary>
        float mMaxRange;      

        public override void OnAwake()
        {
            Data_CharacterSkill _table = Data.CharacterSkill[SkillID.Value];
            mMaxRange = _table.影響長度;
        }

        public override TaskStatus OnUpdate()
        {
            // AgainstL and AgainstR poses rule the skill out before any lookup or raycast is done.
            if (CurrentPose.Value == Ixvirex.Role.RolePose.AgainstL || CurrentPose.Value == Ixvirex.Role.RolePose.AgainstR)
            {
                return TaskStatus.Failure;
            }

            IBotData _target;
            // TryGetValue lets an unknown DetectedID fail the task quietly instead of reaching
            // IsWithinSight.
            if (BotManager.BotDatas.TryGetValue(DetectedID.Value, out _target) == false)
            {
                return TaskStatus.Failure;
            }

            if (IsWithinSight(_target))
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }

        bool IsWithinSight(IBotData _target)
        {
            Transform _bodyTrans = MyBodyTrans.Value;
            Transform _mainTrans = MyMainTrans.Value;
            var _targetBodyTrans = _target.Body;
            RaycastHit _rayhit;
            // The target must be in range of both the body and the main transform. If either one
            // is farther than mMaxRange, the check fails.
            if (Vector3.Distance(_bodyTrans.position, _targetBodyTrans.position) > mMaxRange || Vector3.Distance(_mainTrans.position, _targetBodyTrans.position) > mMaxRange)
            {
                return false;
            }

            // Any hit on the skill obstacle layer between body and target within mMaxRange blocks
            // the shot. The main transform gets the same test next, so both lines of sight must be
            // clear.
            if (Physics.Raycast(_bodyTrans.position, _targetBodyTrans.position - _bodyTrans.position, out _rayhit, mMaxRange, LayerManager.SkillObstacleLayer))
            {
                return false;
            }

            if (Physics.Raycast(_mainTrans.position, _targetBodyTrans.position - _mainTrans.position, out _rayhit, mMaxRange, LayerManager.SkillObstacleLayer))
            {
                return false;
            }
            return true;
        }
    }
}
