/*
 * Condition that succeeds when any collider on the bot attack hit layer within SensorRadius of the
 * bot sits on the player or enemy layer. The bot's own object is excluded.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using Ixvirex.AI;
using Ixvirex.AI.Bots;
using Ixvirex.AI.Bots.Behavior;

namespace Ixvirex.AI.Bots.Behavior
{
	[TaskCategory("單人Bot對戰")]
    public class PlayerCollisionCheck : Conditional
    {
        public SharedTransform MyMainTrans;
        public SharedFloat SensorRadius = 0.5f;

        public override TaskStatus OnUpdate()
        {
            Collider[] _hitColliders = Physics.OverlapSphere(MyMainTrans.Value.position, SensorRadius.Value, LayerManager.BotAttackHitLayer);
            GameObject _myGameObject = MyMainTrans.Value.gameObject;

            for (int _i = 0; _i < _hitColliders.Length; _i++)
            {
                Collider _col = _hitColliders[_i];

                // Only the bot's own GameObject is skipped; colliders on its child objects are not
                // filtered by this check.
                if(_col.gameObject == _myGameObject) continue;

                int _curLayer = _col.gameObject.layer;
                // Objects on the default layer are skipped; any other layer besides player or
                // enemy just continues the loop.
                if(_curLayer == LayerManager.DefauleLayerValue) continue;

                if(_curLayer == LayerManager.PlayerLayerValue || _curLayer == LayerManager.EnemyLayerValue)
                    return TaskStatus.Success;
            }

            return TaskStatus.Failure;

        }
    }
}
