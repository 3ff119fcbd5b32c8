/*
 * Behavior tree action that rotates a transform toward the HitPoint captured at task start,
 * turning only around the vertical axis, and succeeds once the transform is within MinAngle of
 * facing that point.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class FacingDirection : Action
    {
        public SharedTransform MyMainTrans;
        public SharedFloat RotateSpeed;
        public SharedVector3 HitPoint;
        public SharedFloat MinAngle;

        private Vector3 mFixedHitPt;
        public override void OnStart()
        {
            Vector3 point = MyMainTrans.Value.position;
            mFixedHitPt = HitPoint.Value;
            mFixedHitPt.y = point.y;//被狙殺位置y軸要等一下自己的高度..否則會抖動
        }

        public override TaskStatus OnUpdate()
        {
            Transform trans = MyMainTrans.Value;
            Quaternion rotation = Quaternion.LookRotation(mFixedHitPt - trans.position);
            // Each frame closes the fraction deltaTime times RotateSpeed of the remaining turn, so
            // the rotation eases out as it nears the target.
            trans.rotation = Quaternion.Slerp(trans.rotation, rotation, Time.deltaTime * RotateSpeed.Value);//瞄準速度
            if (Quaternion.Angle(trans.rotation, rotation) <= MinAngle.Value)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }
    }
}
