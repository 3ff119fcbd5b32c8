/*
 * Confirms that the already locked target (DetectedID) is still visible. OnStart caches the
 * target's data once. OnUpdate linecasts from the own head to the target's head and, failing that,
 * to a point just above the target's root. It succeeds when the first collider hit is the target's
 * Root within ScanRange, updating TargetDistance. When neither line sees the target, the lock is
 * dropped: DetectedID becomes 0 and TargetDistance becomes Infinity.
 */
using Ixvirex.Role;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 目標是否在視線內 true:在 false:不在
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class WithinSight : Conditional
    {
        public SharedInt MyTeam;
        public SharedFloat ScanRange;

        public SharedTransform MyHeadTrans;

        public SharedInt DetectedID;
        [Tooltip("鎖定目標的距離")]
        public SharedFloat TargetDistance;
        [Tooltip("偵測頭部的偏移位置")]
        public SharedVector3 HeadOffset;
        
        private LayerMask mSearchLayer;
        /// <summary>
        /// Cached only in OnStart, so a DetectedID change while the task runs is not picked up
        /// until the task starts again.
        /// </summary>
        private IBotData mDetectedTargetData = null;

        public override void OnAwake()
        {
            // A team value of 1 selects the team-1 search layer; any other value selects the
            // team-2 layer.
            mSearchLayer = (MyTeam.Value == 1) ? LayerManager.BotSearchLayerForTeam1 : LayerManager.BotSearchLayerForTeam2;
        }

        public override void OnStart()
        {
            if (DetectedID.Value == 0)
            {
                return;
            }

            if (BotManager.BotDatas.TryGetValue(DetectedID.Value, out mDetectedTargetData) == false)
            {
                mDetectedTargetData = null;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (DetectedID.Value == 0 || mDetectedTargetData == null)
            {
                return TaskStatus.Failure;
            }

            // The same HeadOffset is subtracted from both the own head and the target's head.
            Vector3 start = MyHeadTrans.Value.position - HeadOffset.Value;

            //偵測目標頭部
            Vector3 end = mDetectedTargetData.Head.position - HeadOffset.Value;
            if (this.IsHit(mDetectedTargetData, start, end) == true)
            {
                return TaskStatus.Success;
            }

            //偵測目標身體
            Vector3 end2 = mDetectedTargetData.Root.transform.position;
            // The fallback point is 0.2 units above the target's root position.
            end2.y += 0.2f;
            if (this.IsHit(mDetectedTargetData, start, end2) == true)
            {
                return TaskStatus.Success;
            }

            DetectedID.SetValue(0);
            TargetDistance.SetValue(Mathf.Infinity);
            return TaskStatus.Failure;
        }

        private bool IsHit(IBotData _player, Vector3 _fromPt, Vector3 _targetPt)
        {
            RaycastHit hit;
            if (Physics.Linecast(_fromPt, _targetPt, out hit, mSearchLayer))
            {
                //若是目標在視線內
                if (this.IsWithinSight(hit.collider.gameObject, _player.Root, hit.distance) == true)
                {
                    // The stored distance is the hit distance plus 0.2.
                    TargetDistance.SetValue(hit.distance + 0.2f);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否在視線內
        /// </summary>
        /// <param name="_hitObj"></param>
        /// <param name="_targetObj"></param>
        /// <param name="_hitDis"></param>
        /// <returns></returns>
        private bool IsWithinSight(GameObject _hitObj, GameObject _targetObj, float _hitDis)
        {
            // Both conditions must hold: the first collider hit is the target's Root, and it is no
            // farther than ScanRange. For example, with ScanRange 20, a clear hit at 25 still
            // fails.
            if (_hitObj == _targetObj && _hitDis <= ScanRange.Value)
            {
                return true;
            }
            return false;
        }
    }
}
