using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 燃燒鬥魂 - Fury 專用
    /// </summary>
    [TaskCategory("單人Bot對戰/Fury專用")]
    [TaskDescription("燃燒鬥魂")]
    public class Skill_FlameChargeAttack : Skill_ChargeAttack
    {
    }
}
