using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// A mine laid by a battle item: it lies where it was put and goes off when an enemy or a
    /// player touches it (or when its fuse runs out).
    /// </summary>
    public class MineBulletUnit : EntityBulletUnit
    {
        protected override void OnColliderEnterCallback(Collider _col)
        {
            if (mIsExploded)
                return;
            if (_col.gameObject.layer == LayerManager.EnemyLayerValue ||
                _col.gameObject.layer == LayerManager.PlayerLayerValue)
                Explosion();
        }
    }
}
