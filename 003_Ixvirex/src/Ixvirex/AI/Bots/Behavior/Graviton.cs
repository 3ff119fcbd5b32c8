/*
 * Action that applies one impulse to the bot and then waits for it to land. OnAwake caches the bot
 * data for RID, OnStart pushes along ForceDirection, and OnUpdate returns Running until the move
 * control reports the collider grounded.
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
    public class Graviton : Action
    {
        const float MULTIPLE = 15;
        const float MAX_FORCE = 3.5f;

        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedVector3 ForceDirection;
        public SharedFloat Force;

        IBotData mPlayerData;
        Vector3 mDirection;
        float mSpeed;

        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];
        }

        public override void OnStart()
        {
            mDirection = ForceDirection.Value.normalized;
            mSpeed = Force.Value * MULTIPLE;

            // The impulse is Force × 15 × deltaTime along the unit direction, capped at length
            // 3.5; e.g. Force 10 at deltaTime 0.02 gives 3, which is under the cap.
            var _addforce = Vector3.ClampMagnitude(mSpeed * mDirection * Time.deltaTime, MAX_FORCE);
            mPlayerData.MoveControl.AddForce(_addforce);
        }

        public override TaskStatus OnUpdate()
        {
            if(mPlayerData.MoveControl.IsGrounded(mPlayerData.Collider))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
