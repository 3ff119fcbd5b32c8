/*
 * Drives the single-player stage screens: an intro title card, a result panel for a cleared stage
 * and a failure panel. Awake puts all three panels into their initial hidden, non-interactive
 * state. ShowSucceed loads the finish data from ClientData into the result panel, plays its
 * entrance and star animations, and then waits until the confirm button is pressed. ShowFailed
 * hands over entirely to the failure panel, and FailedResult exposes the result that panel holds.
 * The nested serializable classes hold the inspector references for each panel.
 */
namespace Ixvirex
{
    using System;
    using System.Collections;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    internal class SinglePlayUI : MonoBehaviour
    {
        [SerializeField]
        private LevelTitle m_LevelTitle;

        [SerializeField]
        private ResultUI m_Result;

        [SerializeField]
        private SinglePlayFailedUI m_FailedUI;

        public SinglePlayFailedUI.ResulType FailedResult
        {
            get { return this.m_FailedUI.Result; }
        }

        /// <summary>
        /// Each panel's Init must run before its show routine. For example, ResultUI.Init hooks up
        /// the confirm button that ShowSucceed_co waits on.
        /// </summary>
        private void Awake()
        {
            this.m_LevelTitle.Init();
            this.m_Result.Init();
            this.m_FailedUI.Init();
        }

        public IEnumerator ShowTitle_co(string _roleName, string _stageName)
        {
            yield return this.StartCoroutine(this.m_LevelTitle.Show_co(_roleName, _stageName));
        }

        /// <summary>
        /// Returns the running coroutine, so a calling coroutine can yield on it until the player
        /// confirms.
        /// </summary>
        public YieldInstruction ShowSucceed()
        {
            return this.StartCoroutine(this.ShowSucceed_co());
        }

        private IEnumerator ShowSucceed_co()
        {
            // Local flag captured by the confirm handler. The loop at the end polls it once per
            // frame.
            bool confirmed = false;
            this.m_Result.OnConfirm += () =>
            {
                confirmed = true;
            };

            SGameFinish data = ClientData.Instance.GameFinish;
            // Data is loaded before Switch(true) because the star animation reads the medal stored
            // during loading.
            yield return StartCoroutine(this.m_Result.LoadData_co(data));

            // 載入圖片（可跟播放動畫同時進行）
            StartCoroutine(this.m_Result.LoadDropIcon_co());
            if (AudioMixerManager.Instance != null)
                AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_fall", "sound");
            // Waits for the panel's animation coroutine. That coroutine ends once the star
            // animations have been started, not when they finish.
            yield return this.m_Result.Switch(true);

            while (false == confirmed)
                yield return null;

            Fred.Log("end of SinglePlayUI.Result");
        }

        public YieldInstruction ShowFailed()
        {
            return this.m_FailedUI.Play();
        }

        [Serializable]
        private class LevelTitle
        {
            public Image RoleName;

            public CanvasGroup RootCanvasGroup;

            public Text Content;

            public ListStars ListStars;

            /// <summary>
            /// Starts fully transparent and non-interactive, so the card stays invisible until
            /// Show_co runs.
            /// </summary>
            public void Init()
            {
                this.RootCanvasGroup.alpha = 0;
                this.SwitchUI(false);
            }

            private void SwitchUI(bool _active)
            {
                this.RootCanvasGroup.interactable = this.RootCanvasGroup.blocksRaycasts = _active;
            }

            public IEnumerator Show_co(string _roleName, string _stageName)
            {
                // One frame passes before anything on the card changes.
                yield return null;
                this.SwitchUI(true);

                // The role name is shown as a sprite looked up under "word_" plus the role name,
                // then resized to that sprite's native size.
                this.RoleName.sprite = SpriteSheet.GetSprite(string.Format("word_{0}", _roleName));
                this.RoleName.SetNativeSize();

                this.Content.text = _stageName;

                Data_Single_Section_2 sectionData = ClientData.Instance.GameRoom.SinglePlayInfo;
                StageData stageData = ClientData.Instance.Stages.GetStageData(sectionData);
                // -1 stands for a stage with no stored record. Otherwise the stored medal value is
                // passed to the star list.
                int medalStatus = (stageData == null) ? -1 : stageData.Medal;
                this.ListStars.SetData(sectionData, medalStatus);

                // Fades in over 2 seconds and then out over 1 second, so the card is on screen for
                // about three seconds before interaction is switched off again.
                var fadein = this.RootCanvasGroup.DOFade(1, 2);
                yield return fadein.WaitForCompletion();
                var fadeout = this.RootCanvasGroup.DOFade(0, 1);
                yield return fadeout.WaitForCompletion();

                this.SwitchUI(false);
            }
        }

        [Serializable]
        private class ResultUI
        {
            /// <summary>
            /// Starts with an empty handler, so ConfirmBtn_OnClick can invoke it without a null
            /// check.
            /// </summary>
            public event Action OnConfirm = () => {};

            [SerializeField]
            private CanvasGroup m_RootCanvas;

            [SerializeField]
            private Texts m_Texts;

            [SerializeField]
            private ItemButtons m_ItemBtns;

            [SerializeField]
            private Button m_ConfirmBtn;

            [SerializeField]
            private ListStars m_ListStars;

            [SerializeField]
            private FrameAnims m_FrameAnis;

            /// <summary>
            /// Medal from the last loaded result, -1 until LoadData_co runs. PlayAni_co reads it to
            /// choose which stars play.
            /// </summary>
            private int mMedal = -1;

            public void Init()
            {
                this.Switch(false);

                // Removing before adding keeps a single confirm listener even if Init runs more
                // than once.
                this.m_ConfirmBtn.onClick.RemoveListener(this.ConfirmBtn_OnClick);
                this.m_ConfirmBtn.onClick.AddListener(this.ConfirmBtn_OnClick);
            }

            private void ConfirmBtn_OnClick()
            {
                this.OnConfirm();
            }

            /// <summary>
            /// Only interaction and raycast blocking are switched here; the panel becomes visible
            /// through the alpha fade in PlayAni_co. The animation coroutine runs on the background
            /// FrameAnim. Passing false returns null, which a yielding coroutine treats as a
            /// one-frame wait.
            /// </summary>
            public YieldInstruction Switch(bool _active)
            {
                this.m_RootCanvas.interactable = this.m_RootCanvas.blocksRaycasts = _active;

                if (_active)
                    return this.m_FrameAnis.Bg.StartCoroutine(this.PlayAni_co());

                return null;
            }

            public IEnumerator LoadData_co(SGameFinish _data)
            {
                // The drop item buttons are locked until the tutorial has been completed.
                if (false == TutorialSwitch.IsTutorialCompleted())
                    this.m_ItemBtns.LockButtons();

                // These yields spread the loading steps over separate frames.
                yield return null;

                this.m_Texts.Confirm.text = Localization.Get("介面文字/確認");

                yield return null;
                this.Stars(_data);

                yield return null;
                this.DropItem(_data);

                yield return null;
                this.m_Texts.Exp.text = _data.exp.ToString();
                this.m_Texts.Money.text = _data.gamoney.ToString();
            }

            /// <summary>
            /// At least four drop slots are required. With no drops, every slot is hidden.
            /// Otherwise slot i shows drop i and later slots are hidden, so two drops on four slots
            /// show slots 0 and 1. Drops beyond the last slot are not shown.
            /// </summary>
            private void DropItem(SGameFinish _data)
            {
                // 掉落
                if (m_ItemBtns.Drops == null || m_ItemBtns.Drops.Length < 4)
                {
                    Fred.Error("drop item UI 配置錯誤");
                    return;
                }

                if (_data.drop == null || _data.drop.Length < 1)
                {
                    for (int i = 0; i < m_ItemBtns.Drops.Length; ++i)
                    {
                        m_ItemBtns.Drops[i].gameObject.SetActive(false);
                    }
                    return;
                }

                for (int i = 0; i < m_ItemBtns.Drops.Length; ++i)
                {
                    ItemButton btn = m_ItemBtns.Drops[i];

                    if (i < _data.drop.Length)
                    {
                        var unit = _data.drop[i];
                        btn.SetData(unit.item_id, unit.item_num);
                        btn.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn.gameObject.SetActive(false);
                    }
                }
            }

            public IEnumerator LoadDropIcon_co()
            {
                // Icons load one after another, and only for slots that DropItem left active.
                for (int i = 0; i < this.m_ItemBtns.Drops.Length; ++i)
                {
                    ItemButton itemBtn = this.m_ItemBtns.Drops[i];
                    if (itemBtn.gameObject.activeInHierarchy)
                        yield return itemBtn.LoadIcon();
                }
            }

            private void Stars(SGameFinish _data)
            {
                // Stored for PlayAni_co, which runs later when Switch(true) is called.
                mMedal = _data.medal;
                m_ListStars.SetData(ClientData.Instance.GameRoom.SinglePlayInfo, _data.medal);
            }

            private void SetBigStar(Image _img, bool _active)
            {
                _img.enabled = _active;
            }

            private IEnumerator PlayAni_co()
            {
                // The fade is started but not awaited. The half-second wait below lets it run
                // partway before the stars begin.
                this.m_RootCanvas.alpha = 0;
                this.m_RootCanvas.DOFade(1, 1).WaitForCompletion();

                yield return new WaitForSeconds(0.5f);

                //星星動畫
                this.m_FrameAnis.Bg.OnEnd.RemoveAllListeners();
                // Listeners from an earlier run are cleared first so handlers do not stack up.
                // This loop and the ones below index three star animations, so the Stars array
                // needs at least three entries.
                for (int i = 0; i < 3; ++i)
                {
                    this.m_FrameAnis.Stars[i].OnEnd.RemoveAllListeners();
                }
                // When the background's play section ends, it switches to its repeat section,
                // removes this handler so the handler runs only once, and plays the lighting
                // sound.
                this.m_FrameAnis.Bg.OnEnd.AddListener((a, s) =>
                    {
                        a.PlaySection("repeat", -1);
                        a.OnEnd.RemoveAllListeners();
                        if (AudioMixerManager.Instance != null)
                            AudioMixerManager.Instance.PlaySoundFromBulitInAsset("Audio/UI/sound_ui_lighting", "sound");
                    });

                for (int i = 0; i < 3; ++i)
                {
                    // When a star's section ends, the star pauses and drops its handler.
                    this.m_FrameAnis.Stars[i].OnEnd.AddListener((a, s) =>
                        {
                            a.Pause();
                            a.OnEnd.RemoveAllListeners();
                        });
                }
                this.m_FrameAnis.Bg.PlaySection("play", 0);
                for (int i = 0; i < 3; ++i)
                {
                    // Star i plays when StageData.StarStatus reports position i+1 as earned for
                    // the stored medal. Unearned stars are stopped instead of played.
                    bool status = StageData.StarStatus(mMedal, i + 1);
                    var f = this.m_FrameAnis.Stars[i];
                    if (status)
                    {
                        f.PlaySection("play", 0);
                    }
                    else
                    {
                        f.Stop();
                    }
                }
            }

            [Serializable]
            private class ItemButtons
            {
                public ItemButton[] Drops;
                public void LockButtons()
                {
                    for (int i = 0; i < Drops.Length; ++i)
                    {
                        Drops[i].Lock();
                    }
                }
            }

            [Serializable]
            private class Texts
            {
                public Text Exp;

                public Text Money;

                public Text Confirm;
            }

            [Serializable]
            private class FrameAnims
            {
                public FrameAnim Bg;

                public FrameAnim[] Stars;
            }
        }
    }
    
}
