/*
 * Chooses who should receive the resistance skill. The bot itself comes first when its HP is at or
 * below MyHPStatement. Otherwise it picks the first ally returned by PlayerModel.GetNearbyAllies
 * for the given distance and HP threshold. The choice goes into ResistantTargetRID, the same-named
 * variable Skill_DeathResistant reads, and is reset to 0 on Failure.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Azel專用")]
    [TaskDescription("神恩")]
    public class Skill_DeathResistantTrigger : Conditional
    {
        public SharedInt MyRID;
        public SharedInt MyTeam;
        public SharedFloat MyHp;

        public SharedTransform MyMainTrans;
        public SharedTransform MyHeadTrans;

        public SharedFloat SkillDistance;
        public SharedFloat MyHPStatement;
        public SharedFloat AllyHPStatement;

        public SharedInt ResistantTargetRID;

        public override TaskStatus OnUpdate()
        {
            //自己是否有受傷
            if (MyHp.Value <= MyHPStatement.Value)
            {
                // The self check runs first, so a hurt caster always takes precedence over hurt
                // allies.
                ResistantTargetRID.SetValue(MyRID.Value);
                return TaskStatus.Success;
            }

            //是否有隊友受傷
            List<int> bloodyAlly = PlayerModel.GetNearbyAllies(MyRID.Value, MyTeam.Value, MyMainTrans.Value.position, MyHeadTrans.Value.position, SkillDistance.Value, AllyHPStatement.Value);
            if (bloodyAlly.Count > 0)
            {
                //目標RID
                ResistantTargetRID.SetValue(bloodyAlly[0]);
                return TaskStatus.Success;
            }

            ResistantTargetRID.SetValue(0);
            return TaskStatus.Failure;
        }
    }
}
