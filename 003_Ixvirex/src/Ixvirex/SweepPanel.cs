/*
 * Runs stage sweeps from the stage preparation view. A single sweep, or a looped run of up to
 * mSweepCountMax sweeps, first passes the pre-check chain, then hides the prepare canvas and opens
 * the reward log. Each sweep plays the sweeping animation, sends a game_sweep request, waits for
 * the reply and adds a reward row. mIsSweeping blocks a second run while one is active.
 * mStopSweeping, set by the stop button or Hide, ends a run during the animation wait or after the
 * current sweep. Stage and stamina updates refresh the challenge text and the sweep cap.
 */
using Ixvirex.LobbyUI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex {
    [AddComponentMenu("GunsRush/UI/Lobby/Game/SinglePlay/ChapterSelect/Sweep/SweepPanel")]
    public class SweepPanel : MonoBehaviour {
        [SerializeField] CanvasGroup m_CanvasGroup;
        [SerializeField] Texts m_Texts;
        [SerializeField] Buttons m_Buttons;
        [SerializeField] CanvasGroup m_PrepareCanvas;
        [SerializeField] SweepRewardUI m_RewardUI;

        /// <summary>
        /// Stage given to Show. It is null until the first Show, and OnStageUpdate returns early
        /// while it is.
        /// </summary>
        Data_Single_Section_2 mData;
        bool mIsSweeping;
        /// <summary>
        /// Loop length for the looped run, computed by RefreshSweepMax.
        /// </summary>
        int mSweepCountMax;
        /// <summary>
        /// Read in Sweep_co during the animation wait and in Sweep_Max_co after each sweep. Each
        /// run resets it to false when it starts.
        /// </summary>
        bool mStopSweeping;

        void Awake() {
            ClientData.Instance.OnStageUpdate += OnStageUpdate;
            ClientData.Instance.UserData.OnStaminaUpdated += OnStageUpdate;
            m_Buttons.Once.onClick.AddListener(SweepButton_OnClick);
            m_Buttons.Ten.onClick.AddListener(SweepTenButton_OnClick);

            m_RewardUI.Event_OnStopSweepLooping += RewardUI_Event_OnStopSweepLooping;
            m_RewardUI.Event_OnConfirm += RewardUI_Event_OnConfirm;

            m_Texts.Title.text = Localization.Get("介面文字/掃蕩");
            m_Texts.Sweep.text = Localization.Get("介面文字/掃蕩");

            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        private void OnDestroy() {
            ClientData.Instance.OnStageUpdate -= OnStageUpdate;
            ClientData.Instance.UserData.OnStaminaUpdated -= OnStageUpdate;
            m_Buttons.Once.onClick.RemoveListener(SweepButton_OnClick);
            m_Buttons.Ten.onClick.RemoveListener(SweepTenButton_OnClick);

            m_RewardUI.Event_OnStopSweepLooping -= RewardUI_Event_OnStopSweepLooping;
        }

        private void OnStageUpdate() {
            if (mData == null) return;
            m_Texts.Challenge.text = Localization.Utility.GetChallengeText(mData);
            RefreshSweepMax();
        }

        void RewardUI_Event_OnConfirm() {
            OnBack();
        }

        private void RewardUI_Event_OnStopSweepLooping() {
            // Hides the stop button so it can't be pressed again; the running coroutines see the
            // flag on their next check.
            m_RewardUI.SweepingUI.Stop();
            m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(false);

            mStopSweeping = true;
        }

        public void Show(Data_Single_Section_2 _data) {
            mData = _data;
            m_Texts.StageName.text = Localization.Utility.GetSectionName(_data);
            m_Texts.Energy.text = string.Format("{0}{1}", Localization.Get("介面文字/能量消耗"), _data.消耗能量);
            m_Texts.Ticket.text = string.Format("{0}{1}", Localization.Get("介面文字/掃蕩券消耗"), _data.消耗掃蕩券);

            // Fills the challenge text and computes the sweep cap now that mData is set.
            OnStageUpdate();

            // Back first closes the reward log if it is open; a further back hides the panel (see
            // OnBack).
            GlobalBack.AddListener(OnBack);

            m_CanvasGroup.SetActiveWithAlpha(true);
        }

        public void Hide() {
            //仍在掃蕩時，停止掃蕩
            RewardUI_Event_OnStopSweepLooping();

            // Read before OnBack closes the log. If the log was open, OnBack only returns to the
            // prepare view, so the listener removal and hiding happen here; otherwise OnBack
            // already did both. Either way the panel ends up hidden.
            var rewardOpen = m_RewardUI.IsOpen;
            OnBack();
            if (rewardOpen) {
                GlobalBack.RemoveListener(OnBack);
                m_CanvasGroup.SetActiveWithAlpha(false);
            }
        }

        void RefreshSweepMax() {
            // The cap is the smallest of 10, the sweeps stamina allows, the sweeps the item count
            // allows at this stage's ticket cost, and the stage's Times value. E.g. stamina 50 at
            // cost 6 gives 8, 20 items at cost 1 gives 20 and Times 5 gives 5, so the cap is 5.
            var result = 10;
            var maxSweepByStamina = ClientData.Instance.UserData.CurrentStamina / mData.消耗能量;
            if (maxSweepByStamina < result) result = maxSweepByStamina;
            var maxSweepBySweepTicket = ClientData.Instance.GetItemCountInBackpack("80005") / mData.消耗掃蕩券;
            if (maxSweepBySweepTicket < result) result = maxSweepBySweepTicket;
            var maxSweepByTimes = ClientData.Instance.Stages[mData.誰的關卡][mData.關卡章][mData.關卡節].Times;
            if (maxSweepByTimes < result) result = maxSweepByTimes;
            mSweepCountMax = result;
            m_Texts.SweepTen.text = string.Format(Localization.Get("介面文字/掃蕩n次"), result);
        }

        private void OnBack() {
            // With the reward log open, back closes it, returns to the prepare view and refreshes
            // the challenge text and cap after the sweeps.
            if (m_RewardUI.IsOpen) {
                m_RewardUI.Close();
                OnStageUpdate();
                m_PrepareCanvas.SetActiveWithAlpha(true);
                LobbyEventDispatcher.CloseLevelSweep();
            } else {
                GlobalBack.RemoveListener(OnBack);
                m_CanvasGroup.SetActiveWithAlpha(false);
            }
        }

        private void SweepButton_OnClick() {
            // Ignored while any sweep run is active.
            if (mIsSweeping) return;
            StartCoroutine(Sweep_Once());
        }

        IEnumerator Sweep_Once() {
            var preCheckResult = new PreCheckResult();
            // The pre-check reports through the shared PreCheckResult, since a coroutine can't
            // return a value.
            yield return StartCoroutine(SweepPreCheck_co(preCheckResult));
            if (!preCheckResult.IsOkay) yield break;

            mIsSweeping = true;

            m_PrepareCanvas.SetActiveWithAlpha(false);

            // Confirm stays hidden for the whole run and comes back only after the sweeps end.
            m_RewardUI.Buttons.Confirm.gameObject.SetActive(false);
            yield return m_RewardUI.Open();

            mStopSweeping = false;
            m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(false);

            yield return StartCoroutine(Sweep_co(0));

            m_RewardUI.Buttons.Confirm.gameObject.SetActive(true);

            // Completed is not awaited, so mIsSweeping clears while the completion text is still
            // revealing.
            m_RewardUI.Completed();

            mIsSweeping = false;
        }

        IEnumerator Sweep_co(int _fightIndex, SweepResult _result = null) {
            // A looped run passes one shared result so Sweep_Max_co can read each sweep's outcome.
            if (_result == null) _result = new SweepResult();

            var preCheckResult = new PreCheckResult();
            yield return StartCoroutine(SweepPreCheck_co(preCheckResult));
            // The checks run again before every sweep, so a looped run stops once any check fails
            // partway through.
            if (!preCheckResult.IsOkay) {
                _result.ErrorCode = "stop";
                _result.Succeed = false;
                m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(false);
                yield break;
            }

            m_RewardUI.Sweeping(_fightIndex + 1);

            // Polls each frame until the sweeping animation reports done. A stop request during
            // that time ends the sweep before any request is sent.
            while (!m_RewardUI.SweepingUI.AniDone) {
                if (mStopSweeping) {
                    _result.ErrorCode = "stop";
                    _result.Succeed = false;
                    m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(false);
                    yield break;
                }
                yield return null;
            }

            // Cleared before the request, so a non-null value afterwards comes from this sweep's
            // reply.
            ClientData.Instance.LevelUP = null;
            var waitUnit = ClientData.Instance.WaitCommand("game_sweep");
            var sendData = new CGameSweep();
            sendData.mode = 4;
            sendData.role = mData.誰的關卡;
            sendData.chapter = mData.關卡章;
            sendData.section = mData.關卡節;
            var cmdString = "game_sweep " + JsonTools.ToJson(sendData);
            SocketRequestFactory.Create(SocketReqMode.Important, cmdString).Send();
            yield return waitUnit.Wait();

            LobbyModal.Instance.LoadingModal.Hide();

            // On failure the error is shown and awaited, and the server's err code is kept in the
            // result, which ends a looped run.
            if (!ClientData.Instance.GameSweep.IsSucceed) {
                // error
                var errUnit = ErrorHandler.ShowError(ClientData.Instance.GameSweep);
                yield return errUnit.Wait();
                _result.ErrorCode = ClientData.Instance.GameSweep.err;
                _result.Succeed = false;
                yield break;
            }

            yield return new WaitForSeconds(0.5f);

            // Banner, then one frame, then the reward row with its scroll; each step is awaited.
            yield return m_RewardUI.Succeed();
            yield return null;
            yield return m_RewardUI.AddReward(_fightIndex, ClientData.Instance.GameSweep);

            // A level-up in the reply opens the level-up screen, and when it is created the sweep
            // waits on it before it counts as succeeded.
            if (ClientData.Instance.LevelUP != null) {
                var lvUp = Ixvirex.UI.LevelUp.LevelUpMain.Create(ClientData.Instance.LevelUP);
                if (lvUp != null) {
                    yield return lvUp.Wait();
                }
            }

            _result.Succeed = true;
        }

        IEnumerator Sweep_Max_co() {
            var preCheckResult = new PreCheckResult();
            yield return StartCoroutine(SweepPreCheck_co(preCheckResult));
            if (!preCheckResult.IsOkay) yield break;

            mIsSweeping = true;

            m_PrepareCanvas.SetActiveWithAlpha(false);

            m_RewardUI.Buttons.Confirm.gameObject.SetActive(false);
            yield return m_RewardUI.Open();

            var result = new SweepResult();

            mStopSweeping = false;

            // Unlike a single sweep, the looped run shows the stop button.
            m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(true);

            // Copied once, so cap refreshes from stage or stamina updates during the run don't
            // change the loop length.
            int sweepCount = mSweepCountMax;

            for (int i = 0; i < sweepCount; i++) {
                yield return StartCoroutine(Sweep_co(i, result));
                // A one-second pause follows every sweep, including a failed or stopped one,
                // before the checks below.
                yield return new WaitForSeconds(1);
                if (!result.Succeed) break;
                if (mStopSweeping) break;
            }

            m_RewardUI.Buttons.StopSweepLooping.gameObject.SetActive(false);

            m_RewardUI.Buttons.Confirm.gameObject.SetActive(true);

            m_RewardUI.Completed();

            mIsSweeping = false;
        }

        IEnumerator SweepPreCheck_co(PreCheckResult _r) {
            // Starts false, so any early yield break leaves the result failed; only reaching the
            // end sets it true.
            _r.IsOkay = false;

            // 掃蕩次數檢查
            {
                var unit = PreCheck.StageChallengeCountCheck(mData);
                yield return unit.Wait();
                if (!unit.IsOkay) yield break;
            }

            // 符合需求星數
            var stageData = ClientData.Instance.Stages.GetStageData(mData);
            // A missing stage shows error C0002 and stops the checks.
            if (stageData == null) {
                //教學引導第劇情後沒有戰鬥的關卡，所以這邊找不到關卡資料也是正常的
                var errUnit = ErrorHandler.ShowError("C0002");
                yield return errUnit.Wait();
                yield break;
            }
            {
                var unit = PreCheck.StageMedalCheck(stageData.Medal, 7);
                yield return unit.Wait();
                if (!unit.IsOkay) yield break;
            }

            // 確認掃蕩卷是否足夠
            {
                var unit = PreCheck.SweepTicketCheck(mData.消耗掃蕩券);
                yield return unit.Wait();
                if (!unit.IsOkay) yield break;
            }

            // 確認能量是否足夠
            {
                var unit = PreCheck.EnergyCheck(mData.消耗能量);
                yield return unit.Wait();
                if (!unit.IsOkay) yield break;
            }

            _r.IsOkay = true;
        }

        private void SweepTenButton_OnClick() {
            if (mIsSweeping) return;
            StartCoroutine(Sweep_Max_co());
        }

        [Serializable]
        class Texts {
            public Text Title;
            public Text StageName;
            public Text Ticket;
            public Text Challenge;
            public Text Sweep;
            public Text SweepTen;
            public Text Energy;
        }

        [Serializable]
        class Buttons {
            public Button Once;
            public Button Ten;
        }

        /// <summary>
        /// Outcome shared across Sweep_co calls. On failure ErrorCode is "stop" after a failed
        /// pre-check or a stop request, and otherwise the server's err.
        /// </summary>
        class SweepResult {
            public bool Succeed;
            public string ErrorCode;
        }

        class PreCheckResult {
            public bool IsOkay;
        }
    }


}
