/*
 * Hosts the scrolling result log shown while sweeps run. Open shows the canvas, hides the lobby
 * back button and scrolls to the top. Each sweep step then adds entries through Sweeping, Succeed,
 * AddReward and Completed; the reward rows and the completion text are clones of hidden samples,
 * placed under the sample's parent and recorded, and most steps tween the scroll view to the
 * bottom. Close hides the canvas, restores the back button and destroys every recorded clone, so
 * the log starts empty on the next Open. The two buttons only raise events, and the owning panel
 * decides what they do.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.LobbyUI {
    internal class SweepRewardUI : MonoBehaviour {
        [SerializeField] CanvasGroup m_RootCanvas;
        [SerializeField] ScrollRect m_ScrollRect;
        [SerializeField] SweepRewardSetUI m_RewardSetSample;
        [SerializeField] SweepingUI m_SweepingSample;
        [SerializeField] SweepSucceedUI m_SucceedSample;
        [SerializeField] SweepCompletedUI m_CompletedSample;
        [SerializeField] Texts m_Texts;
        [SerializeField] UIButtons m_Buttons;

        /// <summary>
        /// Clones made by AddReward_co and Completed_co. Close destroys them and clears the list.
        /// The sweeping and success samples are played in place rather than cloned, so they are
        /// never listed here.
        /// </summary>
        List<GameObject> mRecordList = new List<GameObject>();

        /// <summary>
        /// Starts with empty handlers so raising these events needs no null check.
        /// </summary>
        public event Action Event_OnStopSweepLooping = () => { };
        public event Action Event_OnConfirm = () => { };

        /// <summary>
        /// Openness is read from the root canvas's interactable flag rather than from a separate
        /// field.
        /// </summary>
        public bool IsOpen { get { return m_RootCanvas.interactable; } }
        public SweepingUI SweepingUI { get { return m_SweepingSample; } }

        public UIButtons Buttons { get { return m_Buttons; } }

        private void Awake() {
            m_Buttons.StopSweepLooping.onClick.AddListener(StopSweepLoopingOnClick);
            m_Buttons.Confirm.onClick.AddListener(ConfirmOnClick);

            m_Texts.Stop.text = Localization.Get("介面文字/停止掃蕩");
            m_Texts.Confirm.text = Localization.Get("介面文字/確認");
        }

        private void OnDestroy() {
            m_Buttons.StopSweepLooping.onClick.RemoveListener(StopSweepLoopingOnClick);
            m_Buttons.Confirm.onClick.RemoveListener(ConfirmOnClick);
        }

        #region --Pulic--
        public YieldInstruction Open() {
            m_RootCanvas.SetActiveWithAlpha(true);
            Lobby.Instance.BackButtonVisible = false;
            InitScrollView();

            // Returns null so callers can still yield on it; inside a coroutine that waits one
            // frame.
            return null;
        }

        public YieldInstruction Close() {
            m_RootCanvas.SetActiveWithAlpha(false);
            Lobby.Instance.BackButtonVisible = true;
            foreach (var v in mRecordList) {
                // Unity's overloaded null check also skips clones that were already destroyed
                // elsewhere.
                if (v != null) Destroy(v.gameObject);
            }
            mRecordList.Clear();
            return null;
        }

        public YieldInstruction Sweeping(int _battleIndex) {
            return m_SweepingSample.Play(_battleIndex);
        }

        public YieldInstruction Succeed() {
            return StartCoroutine(SweepingSucceedMsg_co());
        }

        public YieldInstruction AddReward(int _fightIndex, SGameSweep _sweepData) {
            return StartCoroutine(AddReward_co(_fightIndex, _sweepData));
        }

        public YieldInstruction Completed() {
            return StartCoroutine(Completed_co());
        }

        public YieldInstruction TweenToBottom() {
            return StartCoroutine(TweenToBottom_co());
        }
        #endregion

        #region --Coroutine--
        IEnumerator AddReward_co(int _fightIndex, SGameSweep _sweepData) {
            var newReward = Instantiate(m_RewardSetSample);
            // Parented under the sample's parent so the clone joins the earlier rows in the same
            // content, as the last sibling.
            newReward.transform.SetParent(m_RewardSetSample.transform.parent);
            newReward.transform.ResetTransform(Tools.emMoveToOption.PosRotScale);
            newReward.gameObject.SetActive(true);

            newReward.SetData(_fightIndex, _sweepData);
            // The fade is not awaited; only the scroll tween below is.
            newReward.Show();
            RecordItem(newReward.gameObject);

            yield return TweenToBottom();
        }

        IEnumerator SweepingSucceedMsg_co() {
            var uiCo = m_SucceedSample.Play();
            // The scroll runs alongside the banner, and only the banner's completion is awaited.
            TweenToBottom();
            yield return uiCo;
        }

        IEnumerator TweenToBottom_co() {
            // Waits a frame so the start position is read after rows added this frame have been
            // laid out.
            yield return null;
            var startPos = m_ScrollRect.verticalNormalizedPosition;
            var tweener = DOTween.To((float f) => {
                m_ScrollRect.verticalNormalizedPosition = f;
            }, startPos, 0, 1);
            yield return tweener.WaitForCompletion();
        }

        IEnumerator Completed_co() {
            var ui = Instantiate(m_CompletedSample);
            ui.transform.SetParent(m_CompletedSample.transform.parent);
            ui.transform.ResetTransform(Tools.emMoveToOption.PosRotScale);
            ui.gameObject.SetActive(true);

            RecordItem(ui.gameObject);

            var uiCo = ui.Play();
            yield return null;
            TweenToBottom();
            yield return uiCo;
        }
        #endregion

        #region --Utility--
        void InitScrollView() {
            m_ScrollRect.verticalNormalizedPosition = 1;
        }

        void RecordItem(GameObject _go) {
            mRecordList.Add(_go);
        }
        private void StopSweepLoopingOnClick() {
            Event_OnStopSweepLooping();
        }

        void ConfirmOnClick() {
            Event_OnConfirm();
        }
        #endregion

        [System.Serializable]
        class Texts {
            public Text Stop;
            public Text Confirm;
        }

        [System.Serializable]
        public class UIButtons {
            public Button StopSweepLooping;
            public Button Confirm;
            public Button Test;
        }
    }
}
