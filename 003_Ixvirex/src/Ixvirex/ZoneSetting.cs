using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// Base of the marker components that tell which side of an against zone a cover stands on
    /// (AgainstLSetting, AgainstRSetting).
    /// </summary>
    public class ZoneSetting : MonoBehaviour
    {
    }
}
