/*
 * A behavior task that uses the inherited Skill_BuffOrDebuff behavior unchanged, under its own
 * category and description.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Azel專用")]
    [TaskDescription("神速")]
    public class Skill_AreaSpeedUpBuff : Skill_BuffOrDebuff
    {
    }
}
