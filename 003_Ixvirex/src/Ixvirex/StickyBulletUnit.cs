/*
 * An entity bullet that stops on its first contact. It attaches itself to field or skill items so
 * it rides along with them, and it explodes at once only on enemies or players. Being disabled
 * also detonates it.
 */
using UnityEngine;

namespace Ixvirex
{
    public class StickyBulletUnit : EntityBulletUnit
    {
        protected override void OnColliderEnterCallback(Collider _col)
        {
            if (!mIsExploded)
            {
                mGrenade.Recycle();
                if (_col.gameObject.layer == LayerManager.FieldItemLayerValue ||
                    _col.gameObject.layer == LayerManager.SkillItemLayerValue)
                    this.transform.SetParent(_col.transform);
                if (_col.gameObject.layer == LayerManager.EnemyLayerValue ||
                    _col.gameObject.layer == LayerManager.PlayerLayerValue)
                    Explosion();
            }

        }

        private void OnDisable()
        {
            // Explosion's own flag keeps this from detonating a bullet that has already exploded.
            this.Explosion();
        }
    }
}
