/*
 * Plays the localized success banner. The text starts at five times its size with the canvas
 * transparent, then fades in over 0.5s while shrinking to normal size over 1s. Once both finish it
 * fades out over 0.25s, so one play lasts 1.25s.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.LobbyUI {
    internal class SweepSucceedUI : MonoBehaviour {
        [SerializeField] CanvasGroup m_RootCanvas;
        [SerializeField] Texts m_Texts;

        private void Awake() {
            m_Texts.Title.text = Localization.Get("介面文字/掃蕩成功");
            InitForTween();
        }

        void InitForTween() {
            m_Texts.Title.rectTransform.localScale = new Vector3(5, 5, 1);
            m_RootCanvas.alpha = 0;
        }

        public YieldInstruction Play() {
            return this.StartCoroutine(Play_co());
        }

        IEnumerator Play_co() {
            // Reset on each play so a repeated banner starts enlarged and hidden again.
            InitForTween();
            yield return null;
            var seq = DOTween.Sequence()
                .Append(m_RootCanvas.DOFade(1, 0.5f))
                .Join(m_Texts.Title.rectTransform.DOScale(1, 1))
                .Append(m_RootCanvas.DOFade(0, 0.25f));

            yield return seq.WaitForCompletion();
        }

        [System.Serializable]
        class Texts {
            public Text Title;
        }
    }

}
