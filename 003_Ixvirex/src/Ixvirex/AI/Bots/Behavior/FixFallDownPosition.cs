/*
 * Pulls a transform down onto the surface below it so it does not float. It casts a ray straight
 * down for up to 10 units against the BotAttackHitLayer mask and, on a hit, lowers the transform
 * to 0.1 above the hit point. The task returns Success whether or not the ray hits.
 */
namespace Ixvirex.AI.Bots.Behavior
{
    using UnityEngine;
    using BehaviorDesigner.Runtime;
    using BehaviorDesigner.Runtime.Tasks;

    [TaskCategory("單人Bot對戰")]
    [TaskDescription("修正位置,避免浮空")]
    public class FixFallDownPosition : global::BehaviorDesigner.Runtime.Tasks.Action
    {
        public SharedTransform MyMainTrans;

        public override global::BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate()
        {
            Vector3 position = MyMainTrans.Value.position;
            RaycastHit hitInfo;
            if (Physics.Raycast(position, Vector3.down, out hitInfo, 10f, (int)LayerManager.BotAttackHitLayer))
            {
                // Subtracting distance minus 0.1 leaves a 0.1 gap: a hit 3.0 below lowers y by
                // 2.9. With no hit within 10 units the position is left unchanged.
                position.y -= hitInfo.distance - 0.1f;
                MyMainTrans.Value.position = position;
            }
            return TaskStatus.Success;
        }
    }
}
