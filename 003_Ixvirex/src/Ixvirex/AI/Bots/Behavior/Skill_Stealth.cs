using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 自身隱形 - Duc專用
    /// </summary>
    [TaskDescription("自身隱形")]
    [TaskCategory("單人Bot對戰/Duc專用")]
    public class Skill_Stealth : Skill_BuffOrDebuff
    {
    }
}
