/*
 * Behavior tree action that passes the shared pose type to the shared network frame's RecvRolePose
 * and then reports success.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{

    [TaskCategory("單人Bot對戰")]
    [TaskDescription("改變人物姿勢")]
    public class SetRolePose : Action
    {
        public SharedNetworkFrame Role;
        public SharedRolePoseType RolePoseType;


        public override TaskStatus OnUpdate()
        {
            Role.Value.RecvRolePose(RolePoseType.Value);
            return TaskStatus.Success;
        }
    }
}
