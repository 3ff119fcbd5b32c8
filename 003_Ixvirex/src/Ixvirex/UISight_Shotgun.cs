/*
 * Uses the common sight's trajectory ring and shot pulse unchanged, reporting the Shotgun sight
 * type.
 */
namespace Ixvirex
{
    /// <summary>
    /// 準心元件
    /// </summary>
    public class UISight_Shotgun : UISight_Common
    {
        /// <summary>
        /// 準心類型
        /// </summary>
        public override SightType SightType
        {
            get
            {
                return SightType.Shotgun;
            }
        }
    }
}
