/*
 * Registers a Behavior Designer task that keeps all of ChargeAttackTrigger's behavior and adds
 * only its own editor description and category.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskDescription("是否發動Fury技能")]
    [TaskCategory("單人Bot對戰/Fury專用")]
    public class FlameChargeAttackTrigger : ChargeAttackTrigger
    {
        public FlameChargeAttackTrigger() : base()
        {
        }
    }
}
