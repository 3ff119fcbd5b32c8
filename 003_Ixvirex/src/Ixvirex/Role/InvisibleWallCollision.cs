/*
 * Holds an effect-duration constant, but the constructor and Update do nothing with a hit they
 * receive.
 */
namespace Ixvirex.Role
{
    using UnityEngine;

    public class InvisibleWallCollision
    {
        /// <summary>
        /// 冰刃撞到牆壁被彈開的特效持續時間長度
        /// </summary>
        private const float EFFECT_INTERVAL = 0.333f;

        public InvisibleWallCollision()
        {
        }

        public void Update(ControllerColliderHit _hit)
        {
        }
    }
}
