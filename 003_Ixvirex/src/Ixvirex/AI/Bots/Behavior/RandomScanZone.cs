/*
 * Condition that picks a random crouch zone from the zone manager and writes a patrol position in
 * front of it. It fails only when the list is null or empty.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using System;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
    [TaskCategory("單人Bot對戰")]
	[TaskDescription("隨機取得掩蔽地點附近可站的地點(巡邏用)")]
    public class RandomScanZone : Conditional
    {
        public SharedFloat ObstacleDetectRange;
        public SharedVector3 PatrolPosition;

        public override TaskStatus OnUpdate()
        {
            ZoneBase[] _cacheArrs = ZoneManager.Instance.CrouchList;

            if(_cacheArrs == null || _cacheArrs.Length == 0) return TaskStatus.Failure;

            PatrolPosition.Value = GetPosition(_cacheArrs);

            return TaskStatus.Success;
        }

        // 取得地點
        Vector3 GetPosition(ZoneBase[] _list)
        {
            int _maxLength = _list.Length;
            int _index = UnityEngine.Random.Range(0, _maxLength);

            ZoneBase _cachePosition = _list[_index];

            // A null entry yields (0, 0.5, 0) instead of a failure.
            if(_cachePosition == null) return new Vector3(0, 0.5f ,0);

            Vector3 _pos = _cachePosition.transform.position;
            _pos.y += 0.5f;

            // 看在他地點前方是否有障礙物 有的話跳/2
            RaycastHit _hit;
            // The point moves forward half the distance to the first obstacle within
            // ObstacleDetectRange, or half the full range if nothing is hit; e.g. a range of 4
            // with a hit at 2 moves it 1 unit.
            if(Physics.Raycast(_pos, _cachePosition.transform.forward, out _hit, ObstacleDetectRange.Value, LayerManager.CameraObstacleLayer))
            {
                _pos += _cachePosition.transform.forward * _hit.distance * 0.5f;
            }
            else 
            {
                 _pos += _cachePosition.transform.forward * ObstacleDetectRange.Value * 0.5f;
            }

            return _pos;
        }

    }
}
