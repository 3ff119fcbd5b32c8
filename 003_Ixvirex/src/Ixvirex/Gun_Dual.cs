/*
 * Fires the dual gun as a ray bullet: ShotBullet creates a RayBulletUnit from the weapon's bullet
 * effect and, when a hit result exists, sends it toward the first recorded hit.
 */
using UnityEngine;
namespace Ixvirex
{
    /// <summary>
    /// 듀얼 총
    /// </summary>
    public class Gun_Dual : Gun_Base
    {
        public Gun_Dual(WeaponData _gunData)
            :base(_gunData)
        {

        }
        public override GunType GunType
        {
            get
            {
                return GunType.Dual;
            }
        }

        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            RayBulletUnit bullet = this.CreateBullet<RayBulletUnit>(WData.BulletEffectName, shotDetail,info);
            // Only mHitResult[0] sets the destination; a null bullet or null result leaves the
            // bullet without one.
            if(bullet != null && mHitResult != null)
                bullet.SetDestination(mHitResult[0].HitInfo);
        }
    }
}
