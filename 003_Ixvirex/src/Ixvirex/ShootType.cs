namespace Ixvirex
{
    /// <summary>
    /// 射擊類型 : byte
    /// </summary>
    public enum ShootType : byte
    {
        /// <summary>
        /// 射線
        /// </summary>
        Ray = 0,

        /// <summary>
        /// 實體弱射
        /// </summary>
        EntityBullet,

        /// <summary>
        /// 實體弱射（吃重力）
        /// </summary>
        EntityBullet_Gravity,

        /// <summary>
        /// 球體爆炸
        /// </summary>
        Explosion_Sphere,

        /// <summary>
        /// 水平膠囊體爆炸
        /// </summary>
        Explosion_Capsule_Horizontal,

        /// <summary>
        /// 垂直膠囊體爆炸
        /// </summary>
        Explosion_Capsule_Vertical,

        /// <summary>
        /// 半圓形爆炸
        /// </summary>
        Explosion_HalfSphere,

        /// <summary>
        /// 特殊範圍 : 鎖定目標
        /// </summary>
        SpecialSelectTarget,

        /// <summary>
        /// 圓柱射線
        /// </summary>
        SphereRay,

        /// <summary>
        /// 多重射線
        /// </summary>
        MultipleRay,
    }
}
