/*
 * Condition that reads the bot's move, dodge, shoot and skill prohibition buffs on each update. It
 * writes the matching crowd control type into the shared variable and succeeds only on a full
 * stun.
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
    [TaskDescription("受到暈眩效果")]
    public class IsStun : Conditional
    {
        public SharedInt RID;
        public SharedCrowdControlType CrowdControl;
        IBotData mData;

        public override void OnAwake()
        {
            mData = BotManager.BotDatas[RID.Value];
        }

        public override TaskStatus OnUpdate()
        {

            // Move, dodge and skill blocked with shooting still allowed gives OnlyShoot; any other
            // mix first resets the value to None.
            if(    PlayerModel.HasBuff(mData , BuffStatus.ProhibitMove ) 
                && PlayerModel.HasBuff(mData , BuffStatus.ProhibitDodge )
                && PlayerModel.HasBuff(mData , BuffStatus.ProhibitSkill )) 
                {
                    CrowdControl.Value = CrowdControlType.OnlyShoot;
                }
                else
                {
                    CrowdControl.Value = CrowdControlType.None;
                }

            // All four blocked overrides the earlier value with Stun and is the only Success;
            // OnlyShoot and None are still written but return Failure.
            if(     PlayerModel.HasBuff(mData , BuffStatus.ProhibitMove ) 
                 && PlayerModel.HasBuff(mData , BuffStatus.ProhibitDodge )
                 && PlayerModel.HasBuff(mData , BuffStatus.ProhibitShoot )
                 && PlayerModel.HasBuff(mData , BuffStatus.ProhibitSkill ))
                 {
                     CrowdControl.Value = CrowdControlType.Stun;
                     return TaskStatus.Success;
                 }

            return TaskStatus.Failure;
        }
    }
}
