using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime.Tasks;

    /// <summary>
    /// 穿甲彈 - Duc專用
    /// </summary>
    [TaskDescription("穿甲彈")]
    [TaskCategory("單人Bot對戰/Duc專用")]
    public class Skill_ArmorPiercing : Skill_BuffOrDebuff
    {
    }
}
