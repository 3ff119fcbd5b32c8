/*
 * Action that throws the bot along ForceDirection with an upward tilt, then waits until it is
 * grounded or three seconds have passed. OnAwake derives the mass once from avatar height.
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
    public class KnockBack : Action
    {
        const float MAX_FORCE = 7;

        public SharedInt RID;
        public SharedTransform MyMainTrans;
        public SharedVector3 ForceDirection;
        public SharedFloat Force;

        IBotData mPlayerData;
        float mMass;
        float mStartTime;
        Vector3 mDirection;
        float mInitialSpeed;

        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];
            // Mass is 10 × height squared; e.g. a height of 1.8 gives 32.4.
            mMass = 10f * Mathf.Pow(mPlayerData.AvatarHeight, 2);
        }

        public override void OnStart()
        {
            Vector3 _normalizedDirection = ForceDirection.Value.normalized;
            // The upward part is a random 25 to 45 divided by 45, about 0.56 to 1, added to the
            // unit direction and renormalized.
            mDirection = (_normalizedDirection + Vector3.up * UnityEngine.Random.Range(25f, 45) / 45).normalized;
            mStartTime = Time.time;
            mInitialSpeed = Force.Value * mMass;

            // The impulse is Force × mass × deltaTime along that direction, capped at length 7.
            var _addforce = Vector3.ClampMagnitude(mInitialSpeed * mDirection * Time.deltaTime, MAX_FORCE);
            mPlayerData.MoveControl.AddForce(_addforce);
        }

        public override TaskStatus OnUpdate()
        {
            float _endTime = (Time.time - mStartTime);

            if(mPlayerData.MoveControl.IsGrounded(mPlayerData.Collider))	
			{
				 return TaskStatus.Success;
			}
			
			if(_endTime >= 3)	/// 保險機制，避免不受控制回傳running而導致Monkey呆掉
			{
				return TaskStatus.Success;
			}
			
            return TaskStatus.Running;
        }
    }
}
