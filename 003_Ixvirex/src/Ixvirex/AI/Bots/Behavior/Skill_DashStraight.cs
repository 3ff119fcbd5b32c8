using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 英勇衝鋒 - Bang (貞子) Skill
    /// </summary>
    [TaskCategory("單人Bot對戰/Bang專用")]
    [TaskDescription("英勇衝鋒")]
    public class Skill_DashStraight : Skill_ChargeAttack
    {

    }

    /// <summary>
    /// 是否發動Bang技能
    /// </summary>
    [TaskDescription("是否發動Bang技能")]
    [TaskCategory("單人Bot對戰/Bang專用")]
    public class DashStraightTrigger : ChargeAttackTrigger
    {
    }

}
