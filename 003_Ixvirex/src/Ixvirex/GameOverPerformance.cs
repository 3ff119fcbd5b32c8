/*
 * Runs the end-of-match victory, defeat or tie animation on a hidden overlay. Each Play*_co
 * coroutine shows the overlay, starts the animation's "play" section, waits the given seconds and
 * hides the overlay again. The caller decides how long it stays up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class GameOverPerformance : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup m_RootCanvasGroup;

        [SerializeField]
        private FrameAnim m_VictoryAni;

        [SerializeField]
        private FrameAnim m_FailedAni;

        [SerializeField]
        private FrameAnim m_TieAni;
        
        /// <summary>
        /// The overlay starts hidden. The OnEnd hooks make the victory and tie animations move into
        /// their "repeat" section once a section finishes, so they keep animating while the
        /// coroutine is still waiting.
        /// </summary>
        private void Start()
        {
            m_RootCanvasGroup.gameObject.SetActive(false);
            m_RootCanvasGroup.SetActiveWithAlpha(false);

            m_VictoryAni.Stop();
            m_FailedAni.Stop();

            m_VictoryAni.OnEnd.AddListener(OnPlaySectionEnd);
            m_TieAni.OnEnd.AddListener(OnPlaySectionEnd);
        }
        
        /// <summary>
        /// Drops the OnEnd listeners added in Start, so a destroyed component is no longer called
        /// back.
        /// </summary>
        private void OnDestroy()
        {
            m_VictoryAni.OnEnd.RemoveAllListeners();
            m_TieAni.OnEnd.RemoveAllListeners();
        }

        /// <summary>
        /// Toggles the GameObject and the canvas group together, so the overlay is hidden both
        /// visually and as a hierarchy.
        /// </summary>
        private void SwitchUI(bool _enable)
        {
            m_RootCanvasGroup.gameObject.SetActive(_enable);
            m_RootCanvasGroup.SetActiveWithAlpha(_enable);
        }

        /// <summary>
        /// Shared OnEnd handler. Whichever animation raised the event is switched to its "repeat"
        /// section.
        /// </summary>
        private void OnPlaySectionEnd(UltraAnim _ua, string _section)
        {
            _ua.PlaySection("repeat", -1);
        }

        /// <summary>
        /// The overlay is shown for exactly _duration seconds, however long the animation's own
        /// sections run. ResultPanel passes 3 seconds.
        /// </summary>
        public IEnumerator PlayVictory_co(float _duration)
        {
            SwitchUI(true);

            m_VictoryAni.PlaySection("play", 0);

            yield return new WaitForSeconds(_duration);

            SwitchUI(false);
        }

        public IEnumerator PlayFailed_co(float _duration)
        {
            SwitchUI(true);

            m_FailedAni.PlaySection("play", 0);

            yield return new WaitForSeconds(_duration);

            SwitchUI(false);
        }

        public IEnumerator PlayTie_co(float _duration)
        {
            SwitchUI(true);

            m_TieAni.PlaySection("play", 0);

            yield return new WaitForSeconds(_duration);

            SwitchUI(false);
        }
    }
}
