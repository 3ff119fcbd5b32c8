using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 極限射擊 - Fox專用
    /// </summary>
    [TaskDescription("極限射擊")]
    [TaskCategory("單人Bot對戰/Fox專用")]
    public class Skill_ExtremelyShot : Skill_BuffOrDebuff
    {
    }
}
