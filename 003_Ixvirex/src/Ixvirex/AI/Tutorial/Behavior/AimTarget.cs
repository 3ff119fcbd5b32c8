/*
 * Behavior tree action that turns a body toward the local player and publishes an aim point for
 * later tasks. OnAwake caches the local player's status, and OnStart draws a random finish angle.
 * Each OnUpdate recomputes a jittered aim point, writes it to CurrentAimPoint, and rotates only
 * around the vertical axis until the remaining angle falls within that drawn angle.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class AimTarget : Action
    {
        public SharedTransform MyMainTrans;
        public SharedFloat AimSpeed;//瞄準速度
        public SharedFloat Precision;//瞄準的精準度
        public SharedFloat MaxAngle;
        public SharedFloat MinAngle;
        public SharedVector3 CurrentAimPoint;

        CharacterStatus.PlayerStatus mTargetStatus;
        
        private float mRandomAngle;

        public override void OnAwake()
        {
            mTargetStatus = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID];
        }

        public override void OnStart()
        {
            // Drawn once per task start, so each aim ends at a different tolerance between
            // MinAngle and MaxAngle.
            mRandomAngle = Random.Range(MinAngle.Value, MaxAngle.Value);
        }

        public override TaskStatus OnUpdate()
        {
            Transform main = MyMainTrans.Value;
            if (mTargetStatus==null)
            {
                return TaskStatus.Failure;
            }
            Vector3 point = mTargetStatus.TargetGameObj().transform.position;
            point.y+=1;//沒有實作瞄準部位但還是得瞄腦部.
            point = GetAimPoint(point, Precision.Value);//難度低時瞄的怪怪的
            CurrentAimPoint.SetValue(point);
            point.y = main.position.y;//身體一直轉向目標很怪..造成抖動現象
            Quaternion rotation = Quaternion.LookRotation(point - main.position);
            main.rotation = Quaternion.Slerp(main.rotation, rotation, Time.deltaTime * AimSpeed.Value);//瞄準速度
            //轉到一定程度=轉完了
            if (Quaternion.Angle(main.rotation, rotation) <= mRandomAngle)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        private Vector3 GetAimPoint(Vector3 _point, float _precision)
        {
            // The integer roll covers 0 to 100 because the upper bound is exclusive. With
            // precision 0.8, rolls 0 to 80 hit exactly (81 of 101 outcomes), and precision 1
            // always hits.
            if ((Random.Range(0, 100 + 1)) <= _precision * 100)//這個計算出來的機率不高時(0~20),會瞄到人物之外很久..範圍太大了
            {
                return _point;
            }

            // On a miss, each axis shifts by a magnitude between 1-precision and 1 with a random
            // sign; for example, precision 0.8 gives offsets of 0.2 to 1.
            float x = Random.Range(1-_precision, 1);//將精準度反轉再增加隨機性
            float y = Random.Range(1-_precision, 1);
            x = IsNegative() ? x * -1 : x * 1;
            y = IsNegative() ? y * -1 : y * 1;
            _point.x += x;
            _point.y += y;
            return _point;
        }

        private bool IsNegative()
        {
            return Random.value <= 0.5f;
        }
    }
}
