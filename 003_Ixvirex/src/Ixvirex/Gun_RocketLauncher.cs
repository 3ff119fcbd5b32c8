/*
 * A gun that fires a gravity-type entity bullet. Its damage step is overridden to do nothing, so
 * this class deals no damage when the shot is made.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>로켓런처 구조
    /// </summary>
    public class Gun_RocketLauncher : Gun_Base
    {
        public Gun_RocketLauncher(WeaponData _gunData)
            :base(_gunData)
        {

        }
        /// <summary>공격 형식
        /// </summary>
        public override GunType GunType
        {
            get { return GunType.RocketLauncher; }
        }
        /// <summary>총알 발사 형식
        /// </summary>
        protected override ShootType GunShootType
        {
            get { return ShootType.EntityBullet_Gravity; }
        }

        /// <summary>총알 발사
        /// </summary>
        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            // Unlike Gun_Poker, the result is used without a null check.
            var bullet = CreateBullet<EntityBulletUnit>(WData.BulletEffectName, shotDetail, info);

            // This starts the bullet along the shot direction and passes 9.8 as the second
            // argument, which fits the gravity shoot type above.
            bullet.SetBehaviour(shotDetail.Dir, 9.8f);
        }
        /// <summary>데미지 처리
        /// </summary>
        public override void ShotDamage(ShotDetail shotDetail, BulletInfo info)
        {
        }
    }
}
