/*
 * Fills one reward row for a single sweep fight and fades it in. SetData writes the title, exp and
 * money texts and maps the drop entries onto the fixed set of item buttons. Show resets the canvas
 * alpha and returns a wait for the half-second fade.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.LobbyUI {
    internal class SweepRewardSetUI : MonoBehaviour {
        [SerializeField] CanvasGroup m_Canvas;
        [SerializeField] ItemButton[] m_DropItems;
        [SerializeField] Texts m_Texts;

        public void SetData(int _fightingIndex, SGameSweep _rewardData) {
            string title = Localization.Get("介面文字/掃蕩獎勵");
            // The title format gets a 1-based count: fight index 0 shows as 1.
            m_Texts.Title.text = string.Format(title, _fightingIndex + 1);
            m_Texts.Exp.text = _rewardData.exp.ToString();
            m_Texts.Money.text = _rewardData.gamoney.ToString();

            // When drop is null every button is hidden; otherwise button i shows drop i, and extra
            // buttons are hidden. E.g. 3 drops and 5 buttons: buttons 0 to 2 show and 3 to 4 hide;
            // drops beyond the button count are not shown.
            for (var i = 0; i < m_DropItems.Length; i++) {
                var button = m_DropItems[i];
                if (_rewardData.drop == null) {
                    button.gameObject.SetActive(false);
                } else if (i >= _rewardData.drop.Length) {
                    button.gameObject.SetActive(false);
                } else {
                    var v = _rewardData.drop[i];
                    button.gameObject.SetActive(true);
                    button.SetData(v.item_id, v.item_num);
                    button.LoadIcon();
                }
            }
        }

        public YieldInstruction Show() {
            m_Canvas.alpha = 0;
            return m_Canvas.DOFade(1, 0.5f).WaitForCompletion();
        }

        [System.Serializable]
        class Texts {
            public Text Title;
            public Text Exp;
            public Text Money;
        }
    }
}
