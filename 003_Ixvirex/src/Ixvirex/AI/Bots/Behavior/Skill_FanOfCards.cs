/*
 * A Behavior Designer task that is Skill_BuffOrDebuff, adding only its editor description and
 * category.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Joker專用")]
    [TaskDescription("勾魂奪命")]
    public class Skill_FanOfCards : Skill_BuffOrDebuff
    {
        public Skill_FanOfCards()
            : base()
        {
        }
    }
}
