/*
 * An aircraft gun: each shot spawns a ray bullet using the weapon's bullet effect name and, when
 * hit results exist, sends it to the first result's hit point.
 */
using UnityEngine;

namespace Ixvirex
{
    public class Gun_Aircraft : Gun_Base
    {
        public Gun_Aircraft(WeaponData _gunData)
            : base(_gunData)
        {

        }

        public override GunType GunType
        {
            get { return Ixvirex.GunType.Aircraft; }
        }

        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            RayBulletUnit _bullet = this.CreateBullet<RayBulletUnit>(this.WData.BulletEffectName, shotDetail, info);

            if (_bullet != null && mHitResult != null)
                _bullet.SetDestination(mHitResult[0].HitInfo);
        }
    }
}
