/*
 * Reveals the localized completion title with a one-second scrambled DOTween text tween, returned
 * as a YieldInstruction so a caller can wait for it.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.LobbyUI {
    internal class SweepCompletedUI : MonoBehaviour {
        [SerializeField] Texts m_Texts;
        public YieldInstruction Play() {
            return this.StartCoroutine(Play_co());
        }

        IEnumerator Play_co() {
            // Cleared first so every play reveals the title from an empty label.
            m_Texts.Title.text = string.Empty;
            string target = Localization.Get("介面文字/掃蕩完成");
            var t = m_Texts.Title.DOText(target, 1, false, ScrambleMode.All);
            yield return t.WaitForCompletion();
        }

        [System.Serializable]
        class Texts {
            public Text Title;
        }
    }
}
