/*
 * Plays a UI click sound when the pointer goes down or comes up on this object, whichever the
 * serialized timing selects. The serialized key is turned into a resource path by GetClipName and
 * handed to the shared audio mixer manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Button with Touch Audio, attach to the button GameObject.
/// </summary>
[DisallowMultipleComponent]
public class ButtonAudio : MonoBehaviour, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Only the handler that matches the chosen value plays, so each press and release sounds at
    /// most once.
    /// </summary>
    public enum PlayTiming
    {
        OnClickDown,
        OnClickUp,
    }
    
    public enum ClipKey
    {
        Btn_01,
        Btn_02,
        Btn_03,

    }
    
    [SerializeField]
    private PlayTiming m_PlayTiming;
    
    [SerializeField]
    private ClipKey m_AudioName;
    
    public static string GetClipName(ClipKey _name)
    {
        switch(_name)
        {
        case ClipKey.Btn_01:
            return "Audio/UI/sound_bt_01";
        case ClipKey.Btn_02:
            return "Audio/UI/sound_bt_02";
        case ClipKey.Btn_03:
            return "Audio/UI/sound_bt_03";
        // Any value outside the three listed keys, such as an integer cast to ClipKey, yields an
        // empty path.
        default:
            return string.Empty;
        }
    }
    
    #region IEventSystemHandler
    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_PlayTiming != PlayTiming.OnClickDown)
            return;
        
        // With no manager instance the press stays silent rather than throwing.
        if(Ixvirex.AudioMixerManager.Instance != null)
        {
            Ixvirex.AudioMixerManager.Instance.PlaySoundFromBulitInAsset(GetClipName(m_AudioName), "sound" );
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (m_PlayTiming != PlayTiming.OnClickUp)
            return;

        if (Ixvirex.AudioMixerManager.Instance != null)
        {
            Ixvirex.AudioMixerManager.Instance.PlaySoundFromBulitInAsset(GetClipName(m_AudioName), "sound");
        }
    }

    #endregion

}
