/*
 * Condition that turns force events into a one-shot trigger. OnAwake subscribes to the add-force
 * and pull events. The handlers act only for this bot's RID and write the crowd control type and
 * force data into shared variables. The next update then returns Success once and clears the flag.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
    [TaskDescription("受到外力影響")]
    public class IsAddedForces : Conditional
    {
        public SharedInt RID;
        public SharedCrowdControlType CrowdControl;
        public SharedVector3 ForcePosition;
        public SharedFloat ForceDuration;
        public SharedVector3 ForceDirection;
        public SharedFloat Force;

        /// <summary>
        /// Set by the event handlers and cleared by OnUpdate, so each trigger yields a single
        /// Success. Several events before one update still give one Success, carrying the last
        /// event's values.
        /// </summary>
        bool mIsTrigger = false;

        public override void OnAwake()
        {
            AttackManager.Event_AddForceToPlayer += Event_AddForceToPlayer;
            AttackManager.Event_PullPlayer += Event_PullPlayer;
        }

        public override void OnBehaviorComplete()
        {
            AttackManager.Event_AddForceToPlayer -= Event_AddForceToPlayer;
            AttackManager.Event_PullPlayer -= Event_PullPlayer;
        }


        public override TaskStatus OnUpdate()
        {
            if(mIsTrigger)
            {
                mIsTrigger = false;
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;

        }

        /// <summary>
        /// Maps the grenade skill to knock back and the black hole skill to graviton; any other
        /// skill becomes None.
        /// </summary>
        CrowdControlType ConvertCrowdControl(SkillType _type)
        {
            switch(_type)
            {
                case SkillType.ForceGrenade:
                    return CrowdControlType.KnockBack;
                case SkillType.BlackHole:
                    return CrowdControlType.Graviton;
                default:
                    return CrowdControlType.None;
            }
        }

        void Event_AddForceToPlayer(int _playerID, SkillType _skillType, Vector3 _direction, float _force)
        {
            if(RID.Value != _playerID) return;
            
            CrowdControl.SetValue(ConvertCrowdControl(_skillType));
            ForceDirection.SetValue(_direction);
            Force.SetValue(_force);
            mIsTrigger = true;
        }

        void Event_PullPlayer(int _playerID, SkillType _skillType, Vector3 _targetPosition, float _duration)
        {
            if(RID.Value != _playerID) return;

            // A pull always counts as Hook, whatever its skill type.
            CrowdControl.SetValue(CrowdControlType.Hook);
            ForcePosition.SetValue(_targetPosition);
            ForceDuration.SetValue(_duration);
            mIsTrigger = true;
        }

    }
}
