/*
 * Turns a banner page indicator's "on" image on or off by enabling or disabling its Image
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Information
{
    public class BannerSmallPointIcon : MonoBehaviour
    {
        [SerializeField] private Image m_PointIconOn;
        
        public void SetOnOff(bool _value)
        {
            m_PointIconOn.enabled = _value;
        }
    }
}
