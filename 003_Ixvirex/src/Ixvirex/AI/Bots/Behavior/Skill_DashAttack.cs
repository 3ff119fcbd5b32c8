/*
 * A Behavior Designer task that is Skill_ChargeAttack, adding only its editor description and
 * category.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰/Musashi專用")]
    [TaskDescription("鬼斬破")]
    public class Skill_DashAttack : Skill_ChargeAttack
    {
        public Skill_DashAttack()
            : base()
        {
        }
    }
}
