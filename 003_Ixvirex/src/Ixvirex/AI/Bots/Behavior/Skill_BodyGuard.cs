/*
 * A Behavior Designer task that is Skill_BuffOrDebuff, adding only its editor description and
 * category.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Musashi專用")]
    [TaskDescription("煉獄破")]
    public class Skill_BodyGuard : Skill_BuffOrDebuff
    {
        public Skill_BodyGuard()
            : base()
        {
        }
    }
}
