/*
 * Uses the Skill_BuffOrDebuff cast and self-buff unchanged, so its packet sits at the origin.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Shot專用"), TaskDescription("完美偽裝")]
    public class Skill_Camouflage : Skill_BuffOrDebuff
    {
    }
}
