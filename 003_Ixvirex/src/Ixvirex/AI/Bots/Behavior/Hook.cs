/*
 * Action that drags the bot toward ForcePosition over ForceDuration seconds. OnStart records the
 * offset and start time and sets a move speed of distance / duration. Each update moves one
 * deltaTime slice of that offset until the bot is close or time runs out.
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
    public class Hook : Action
    {
        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedVector3 ForcePosition;
        public SharedFloat ForceDuration;
        
        IBotData mPlayerData;
        float mStartTime;
        Vector3 mDirection;


        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];
        }

        public override void OnStart()
        {
            mDirection = ForcePosition.Value - MyMainTrans.Value.position;
            mStartTime = Time.time;

            float _distance = (ForcePosition.Value - MyMainTrans.Value.position).magnitude;

            //計算鉤子應該要飛行的速度
            float _moveSpeed = _distance / ForceDuration.Value;
            mPlayerData.MoveControl.SetMoveSpeed(_moveSpeed);
        }

        public override TaskStatus OnUpdate()
        {
            // The step uses the offset captured at start, so over ForceDuration seconds the
            // per-frame vectors add up to the whole offset; e.g. an offset of 6 over 2 s gives 3
            // units per second.
            mPlayerData.MoveControl.FixedUpdateMove(mDirection * Time.deltaTime / ForceDuration.Value, Space.World);

            float _curTime = Time.time - mStartTime;
            float _distance = (ForcePosition.Value - MyMainTrans.Value.position).sqrMagnitude;
            
            // sqrMagnitude is compared with 1, so arrival means within 1 unit. The time check ends
            // the pull even if the point was not reached, and Stop runs in both cases.
            if(_distance <= 1 || _curTime >= ForceDuration.Value)
            {
                mPlayerData.MoveControl.Stop();
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }
    }
}
