/*
 * Behavior tree action that drops a respawned body onto the surface below it in one step and
 * always succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    [TaskDescription("修正重生後的位置,避免一直浮空")]
    public class FixRespawnPosition : Action
    {
        public SharedTransform MyMainTrans;
        public override TaskStatus OnUpdate()
        {
            Vector3 pos = MyMainTrans.Value.position;
            RaycastHit hit;
            if (Physics.Raycast(pos, Vector3.down, out hit, 10, (int)LayerManager.BotAttackHitLayer))
            {
                // Moves down by the hit distance minus 0.1, leaving the body 0.1 above the
                // surface; a hit 3 units below lowers it by 2.9, and no hit within 10 units leaves
                // it unchanged.
                pos.y -= (hit.distance-0.1f);
                MyMainTrans.Value.position = pos;
            }
            return TaskStatus.Success;
        }
    }
}
