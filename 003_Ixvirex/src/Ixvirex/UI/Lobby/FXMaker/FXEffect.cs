/*
 * Shows the effect object at its local m_Position, then hides it again after m_Duration ×
 * m_PlayTimes seconds. A play count of zero or less leaves it shown.
 */
using Ixvirex.UI.Lobby.FXMaker;
using UnityEngine;

namespace Ixvirex.UI.Lobby.FXMaker
{
    /// <summary>
    /// 特效 預設為不顯示 需要時開啟
    /// </summary>
    public class FXEffect : MonoBehaviour
    {
        [SerializeField] Vector3 m_Position = Vector3.zero;

        [SerializeField] float m_Duration = 1;

        [SerializeField] int m_PlayTimes = 1;

        public void Play ()
        {
            gameObject.transform.localPosition = m_Position;
            gameObject.SetActive ( true );

            // Example: a duration of 1.5 with 2 plays disables the object after 3 seconds. Each
            // Play call schedules its own Disable, and earlier ones are not cancelled.
            if (m_PlayTimes > 0)
                Invoke ( "Disable", m_Duration * m_PlayTimes );

        }

        void Disable ()
        {
            gameObject.SetActive ( false );
        }
    }
}
