using UnityEngine;
namespace SuperAnimation
{
    /// <summary>
    /// With 20 twips per pixel and 16.16 fixed point, matrix values divide by 65536*20 = 1310720.
    /// Frame detail uses the low 11 bits (0x7FF), and the flag mask is 0xF800.
    /// </summary>
    internal static class Consts
    {
        /// <summary>
        /// 一个像素20twips单位
        /// </summary>
        public const int TWIPS_PER_PIXEL = 20;
        /// <summary>
        /// long的单位
        /// </summary>
        public const float LONG_TO_FLOAT = (1 << 16);
        /// <summary>
        /// Matrix单位长度
        /// </summary>
        public const float MATRIX_LONG_TO_FLOAT = (1 << 16) * TWIPS_PER_PIXEL;
        /// <summary>
        /// frameDetail在显示数据库中的数值
        /// </summary>
        public const uint FRAME_DETAIL_MASK = (1u << 11) - 1;
        /// <summary>
        /// frameDetail其它表示字段的数值
        /// </summary>
        public const uint FRAME_DETAIL_FLAG_MASK = 0xFFFFu & ~FRAME_DETAIL_MASK;

    }
}
