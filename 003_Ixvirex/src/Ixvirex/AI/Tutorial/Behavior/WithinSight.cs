/*
 * Conditional that succeeds when an unobstructed line of sight exists from MyLookPoint to the
 * local player. It tests the head first and then a point 0.2 above the feet; otherwise it keeps
 * returning Running rather than Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Tutorial.Behavior
{
    [TaskCategory("新手教學/教學關卡")]
    public class WithinSight : Conditional
    {
        public SharedFloat ScanRange;
        public SharedTransform MyLookPoint;
        
        private CharacterStatus.PlayerStatus mUserPlayerData;

        public override void OnAwake()
        {
            mUserPlayerData = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID];
        }

        public override TaskStatus OnUpdate()
        {
            Transform fromTrans = MyLookPoint.Value;
            if (IsHit(mUserPlayerData, fromTrans, mUserPlayerData.TargetHead().position))
            {
                return TaskStatus.Success;
            }

            Vector3 point = mUserPlayerData.TargetGameObj().transform.position;
            point.y += 0.2f;
            if (IsHit(mUserPlayerData, fromTrans, point))
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Running;
        }

        private bool IsHit(CharacterStatus.PlayerStatus _player, Transform _fromTrans, Vector3 _targetPt)
        {
            RaycastHit hit;
            // The linecast reports only the first collider on the hit layer. It counts only when
            // that collider sits on the GameObject that TargetGameObj returns, so a collider on a
            // child object or anything in between fails the test.
            if (Physics.Linecast(_fromTrans.position, _targetPt, out hit, (int)LayerManager.BotAttackHitLayer))
            {
                if (hit.collider.gameObject == _player.TargetGameObj())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
