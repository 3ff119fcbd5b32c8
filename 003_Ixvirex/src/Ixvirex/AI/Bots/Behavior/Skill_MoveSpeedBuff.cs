/*
 * Uses the Skill_BuffOrDebuff cast and self-buff unchanged, so its packet sits at the origin.
 */
using BehaviorDesigner.Runtime.Tasks;
namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Noise專用")]
    [TaskDescription("增加跑速")]
    public class Skill_MoveSpeedBuff : Skill_BuffOrDebuff
    {
    }
}
