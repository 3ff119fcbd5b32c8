/*
 * Uses the Skill_BuffOrDebuff cast and self-buff unchanged, so its packet sits at the origin.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Smoke專用"), TaskDescription("地獄火")]
    public class Skill_Incendiary : Skill_BuffOrDebuff
    {
    }
}
