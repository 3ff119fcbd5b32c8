/*
 * Moves a respawned bot down onto whatever the bot attack hit layer has within 10 units below it.
 * The task succeeds whether or not anything is hit.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{

    [TaskCategory("單人Bot對戰")]
    [TaskDescription("修正重生後的位置,避免一直浮空")]
    public class FixRespawnPosition : Action
    {
        public SharedTransform MyMainTrans;

        public override TaskStatus OnUpdate()
        {
            Vector3 pos = MyMainTrans.Value.position;

            RaycastHit hit;
            if (Physics.Raycast(pos, Vector3.down, out hit, 10f, (int)LayerManager.BotAttackHitLayer))
            {
                // The transform drops by the hit distance minus 0.1. For example, a hit 3 units
                // down moves it 2.9 down, which leaves it 0.1 above the surface.
                pos.y -= hit.distance - 0.1f;
                MyMainTrans.Value.position = pos;
            }

            return TaskStatus.Success;
        }
    }
}
