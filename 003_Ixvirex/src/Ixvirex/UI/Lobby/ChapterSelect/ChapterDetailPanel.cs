/*
 * Shows the details of whichever section the chapter scroller settles on. A snap looks the section
 * up in ChapterModel.Instance.Datas by data index and remembers it in mData. A coroutine then
 * fills either the unlocked part (star conditions, rewards, challenge count, sweep and play
 * buttons) or the locked part (unlock conditions), and starting a drag hides both parts until the
 * next snap. Stage updates from ClientData refresh the challenge text and stars for the current
 * section. The two buttons act on mData, so ChapterModel must already hold data for the snapped
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.ChapterSelect;

namespace Ixvirex.UI.Lobby.ChapterSelect
{
    public class ChapterDetailPanel : MonoBehaviour
    {
        [SerializeField]
        private ChapterScrollerControl m_ChapterScrollerControl;
        [SerializeField]
        private Texts m_Texts;
        [SerializeField]
        private Buttons m_Buttons;
        [SerializeField]
        private UnlockPart m_Unlock;
        [SerializeField]
        private LockPart m_Lock;

        private Data_Single_Section_2 mData;

        /// <summary>
        /// Every subscription here has a matching removal in OnDestroy, so the shared ClientData
        /// instance and the scroller keep no handlers pointing at a destroyed panel.
        /// </summary>
        private void Awake()
        {
            ClientData.Instance.OnStageUpdate += OnStageUpdate;
            m_ChapterScrollerControl.Event_Snapped += Event_Snapped;
            m_ChapterScrollerControl.Event_OnBeginDrag += ChapterScroller_Event_OnBeginDrag;
            m_Buttons.掃蕩.onClick.AddListener(OnClick_Sweep);
            m_Buttons.闖關.onClick.AddListener(OnClick_NormalPlay);

            // Both parts start hidden, and one appears only after the first snap.
            m_Lock.Canvas.SetActiveWithAlpha(false);
            m_Unlock.Canvas.SetActiveWithAlpha(false);
        }

        private void OnDestroy()
        {
            ClientData.Instance.OnStageUpdate -= OnStageUpdate;
            m_ChapterScrollerControl.Event_Snapped -= Event_Snapped;
            m_ChapterScrollerControl.Event_OnBeginDrag -= ChapterScroller_Event_OnBeginDrag;
            m_Buttons.掃蕩.onClick.RemoveListener(OnClick_Sweep);
            m_Buttons.闖關.onClick.RemoveListener(OnClick_NormalPlay);
        }

        private void OnStageUpdate()
        {
            // Before any snap mData is null and there is nothing to refresh.
            if (mData != null)
            {
                m_Texts.ChallengeCount.text = Localization.Utility.GetChallengeText(mData);
                UpdateStars();
            }
        }

        private void ChapterScroller_Event_OnBeginDrag()
        {
            m_Lock.Canvas.SetActiveWithAlpha(false);
            m_Unlock.Canvas.SetActiveWithAlpha(false);
        }

        private void Event_Snapped(int _dataIndex)
        {
            mData = ChapterModel.Instance.Datas[_dataIndex].SectionData;

            // Stops any SetData_co still waiting on icon loads for the previous section, so it
            // cannot keep filling the shared buttons after a newer snap. This also stops a pending
            // ClickSweep_co.
            StopAllCoroutines();

            // While the panel is inactive, mData is still updated but the texts are not; the next
            // snap while active fills them.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SetData_co(mData));
            }
        }

        private void OnClick_Sweep()
        {
            StartCoroutine(ClickSweep_co());
        }

        /// <summary>
        /// Runs the medal check with the stage's medal value and 7 and waits for it. The sweep
        /// panel opens for mData only when the check reports okay.
        /// </summary>
        System.Collections.IEnumerator ClickSweep_co()
        {
            StageData stageData = ClientData.Instance.Stages.GetStageData(mData);
            var check = PreCheck.StageMedalCheck(stageData.Medal, 7);
            yield return check.Wait();
            if (check.IsOkay)
            {
                m_Unlock.SweepPanel.Show(mData);
            }
        }

        public void OnClick_NormalPlay()
        {
            // Started on Undead rather than on this component, so StopAllCoroutines here does not
            // stop it.
            Undead.StartCo(SinglePlayHelper.Create(mData));
        }

        /// <summary>
        /// Fills the part that matches the section's unlock state. Both branches choose an
        /// ItemButton array and the shared tail fills four drops from it, so each array needs at
        /// least four entries.
        /// </summary>
        System.Collections.IEnumerator SetData_co(Data_Single_Section_2 _sectionData)
        {
            bool unlock = ClientData.Instance.Stages.IsUnlock(_sectionData);

            m_Lock.Canvas.SetActiveWithAlpha(!unlock);
            m_Unlock.Canvas.SetActiveWithAlpha(unlock);

            ItemButton[] itemBtns = null;

            if (unlock)
            {
                m_Texts.星等條件_1.text = Localization.Utility.GetStarCondition(_sectionData, 1);
                m_Texts.星等條件_2.text = Localization.Utility.GetStarCondition(_sectionData, 2);
                m_Texts.星等條件_3.text = Localization.Utility.GetStarCondition(_sectionData, 3);

                // Reads mData, which Event_Snapped set to this same section before starting the
                // coroutine.
                UpdateStars();

                m_Texts.Reward.text = Localization.Get("介面文字/獎勵");
                m_Texts.ExpGain.text = string.Format("{0} : {1}", Localization.Get("介面文字/經驗值"), _sectionData.獎勵經驗);
                m_Texts.CoinGain.text = string.Format("{0} : {1}", Localization.Get("介面文字/戰幣"), _sectionData.獎勵戰幣);

                m_Texts.DropTitle_Lock.text = m_Texts.DropTitle.text = Localization.Get("介面文字/可能掉落");

                m_Texts.ChallengeCount.text = Localization.Utility.GetChallengeText(_sectionData);
                m_Texts.掃蕩.text = Localization.Get("介面文字/掃蕩");
                m_Texts.闖關.text = Localization.Get("介面文字/闖關");
                m_Texts.能量消耗.text = string.Format("{0}{1}", Localization.Get("介面文字/能量消耗"), _sectionData.消耗能量);
                itemBtns = m_Unlock.ItemButtons;
            }
            else
            {
                m_Texts.UnlockTitle.text = Localization.Get("解鎖關卡/標題");
                m_Lock.LockTip.text = Localization.Get("解鎖關卡/標題");

                // The prerequisite row is shown only when the section names a prerequisite stage.
                // Its mark is on once that stage is completed, and a stage with no record counts
                // as not completed.
                bool hasPreStage = !string.IsNullOrEmpty(_sectionData.關卡解鎖前置關卡);
                m_Lock.PreStage.Visible = hasPreStage;
                if (hasPreStage)
                {
                    string fmt = Localization.Get("解鎖關卡/完成單人");
                    Data_Single_Section_2 preLevelData = Data.Single_section_2[_sectionData.關卡解鎖前置關卡];
                    string preLevelName = Localization.Utility.GetSectionName(preLevelData);
                    m_Lock.PreStage.Title.text = string.Format(fmt, preLevelName);

                    StageData data = ClientData.Instance.Stages.GetStageData(preLevelData);
                    if (data == null)
                    {
                        m_Lock.PreStage.Unlock = false;
                    }
                    else
                    {
                        m_Lock.PreStage.Unlock = data.IsCompleted;
                    }
                }

                // The star-count row is shown when an extra condition is set, with the required
                // value in its title. Its mark is always left off here.
                bool hasStarCont = !string.IsNullOrEmpty(_sectionData.關卡解鎖額外條件);
                m_Lock.StarCount.Visible = hasStarCont;
                if (hasStarCont)
                {
                    string fmt = Localization.Get("解鎖關卡/累積星數");
                    m_Lock.StarCount.Title.text = string.Format(fmt, _sectionData.關卡解鎖額外條件值);
                    m_Lock.StarCount.Unlock = false;
                }

                itemBtns = m_Lock.ItemButtons;
            }

            itemBtns[0].SetData(_sectionData.隨機掉落1, _sectionData.隨機掉落1數量);
            itemBtns[1].SetData(_sectionData.隨機掉落2, _sectionData.隨機掉落2數量);
            itemBtns[2].SetData(_sectionData.隨機掉落3, _sectionData.隨機掉落3數量);
            itemBtns[3].SetData(_sectionData.隨機掉落4, _sectionData.隨機掉落4數量);

            // Icons load one after another, each waiting for the previous one. A later snap stops
            // the remaining loads through StopAllCoroutines.
            yield return itemBtns[0].LoadIcon();
            yield return itemBtns[1].LoadIcon();
            yield return itemBtns[2].LoadIcon();
            yield return itemBtns[3].LoadIcon();
        }

        private void UpdateStars()
        {
            StageData stageData = ClientData.Instance.Stages.GetStageData(mData);
            // Locked stages keep whatever stars were set before; only unlocked stages get their
            // medal value.
            if (!stageData.IsUnlock)
            {
                return;
            }
            m_Unlock.Stars.SetStar(stageData.Medal);
        }

        /// <summary>
        /// One unlock-condition row. Visible toggles the row's root object and Unlock toggles the
        /// mark image, so a shown mark means the condition is met.
        /// </summary>
        [System.Serializable]
        class UnlockCondition
        {
            public GameObject Root;
            public Text Title;
            public Image Mark;

            public bool Visible
            {
                set
                {
                    Root.SetActive(value);
                }
                get
                {
                    return Root.activeSelf;
                }
            }

            public bool Unlock
            {
                get
                {
                    return Mark.enabled;
                }
                set
                {
                    Mark.enabled = value;
                }
            }
        }

        [System.Serializable]
        class Buttons
        {
            public Button 掃蕩;
            public Button 闖關;
        }

        [System.Serializable]
        class Texts
        {
            public Text 星等條件_1;
            public Text 星等條件_2;
            public Text 星等條件_3;
            public Text ExpGain;
            public Text CoinGain;
            public Text ChallengeCount;
            public Text 掃蕩;
            public Text 闖關;
            public Text 能量消耗;
            public Text Reward;
            public Text DropTitle;
            public Text DropTitle_Lock;
            public Text UnlockTitle;
        }

        [System.Serializable]
        class ItemButtons
        {
            public ItemButton Drop1;
            public ItemButton Drop2;
            public ItemButton Drop3;
            public ItemButton Drop4;
        }

        [System.Serializable]
        class UnlockPart
        {
            public CanvasGroup Canvas;
            public ItemButton[] ItemButtons;
            public MedalStars Stars;
            public SweepPanel SweepPanel;
        }

        [System.Serializable]
        class LockPart
        {
            public CanvasGroup Canvas;
            public Text LockTip;
            public UnlockCondition PreStage;
            public UnlockCondition StarCount;
            public ItemButton[] ItemButtons;
        }

        /// <summary>
        /// Closes only the sweep panel; the lock and unlock parts keep their state.
        /// </summary>
        public void Hide()
        {
            m_Unlock.SweepPanel.Hide();
        }
    }
}
