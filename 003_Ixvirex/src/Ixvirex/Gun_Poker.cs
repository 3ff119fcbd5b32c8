/*
 * A gun with unlimited bullets that fires by spawning a ray bullet effect and pointing it at the
 * first stored hit result.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>매그넘 권총 구조
    /// </summary>
    public class Gun_Poker : Gun_Base
    {
        public Gun_Poker(WeaponData _gunData)
            :base(_gunData)
        {
        }
        /// <summary>공격 형식
        /// </summary>
        public override GunType GunType
        {
            get { return GunType.Poker; }
        }
        /// <summary>총알 무한인가
        /// </summary>
        public override bool InfinityBullets
        {
            get { return true; }
        }
        /// <summary>총알 발사
        /// </summary>
        public override void ShotBullet(ShotDetail shotDetail, BulletInfo info)
        {
            var bullet = CreateBullet<RayBulletUnit>(WData.BulletEffectName, shotDetail, info);

            // The destination is skipped if bullet creation returned null or no hit result is
            // stored, and only entry 0 is used.
            if(bullet != null && mHitResult != null)
                bullet.SetDestination(mHitResult[0].HitInfo);
        }
    }
}
