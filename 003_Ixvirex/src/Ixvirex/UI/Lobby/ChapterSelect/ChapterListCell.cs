/*
 * One reusable row of the chapter section list. SetData fills it for a data index: the background
 * picture through a single per-row loader, the localized title, story and fire-power texts, the
 * lock overlay and the medal stars. SnapCheck tints the listed graphics with the focus color only
 * when the row's dataIndex equals the snapped index. A click raises Event_OnClick with the row
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Ixvirex;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.ChapterSelect
{
    public class ChapterListCell : EnhancedScrollerCellView
    {
        [SerializeField]
        RawImage m_BgImage;

        [SerializeField]
        MedalStars m_Stars;
        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        Graphic[] m_Graphics;
        [SerializeField]
        Color m_FoucsColor = Color.white;
        [SerializeField]
        Color m_UnfoucsColor = Color.white;
        [SerializeField]
        private GameObject m_LockObject;
        [SerializeField]
        Button m_Button;

        string mTitle = string.Empty;
        private SetIconFromBoundleUnit mLastSetIconUnit;
        private FastestIconLoader mBgLoader;
        private int mRoleFirePower;
        /// <summary>
        /// Starts with a no-op handler so OnButtonClick can invoke it without a null check.
        /// </summary>
        public event Action<ChapterListCell> Event_OnClick = a => { };


        private void Awake()
        {
            m_Button.onClick.AddListener(OnButtonClick);
        }

        private void OnDestroy()
        {
            m_Button.onClick.RemoveListener(OnButtonClick);
        }

        private void SetColor(bool _isFocus)
        {
            Color color = _isFocus ? m_FoucsColor : m_UnfoucsColor;

            for (int i = 0; i < m_Graphics.Length; i++)
            {
                m_Graphics[i].color = color;
            }
        }

        public void SnapCheck(int _topDataIndex)
        {
            // Only the row whose dataIndex equals _topDataIndex gets m_FoucsColor; all other rows
            // get m_UnfoucsColor.
            SetColor(_topDataIndex == dataIndex);
        }

        private void RefreshTitle()
        {
            m_Texts.Title.text = mTitle;
        }

        /// <summary>
        /// Must be called on every reuse of the cell, since all texts, colors and the picture
        /// depend on the section passed here.
        /// </summary>
        public void SetData(int _dataIndex, ChapterModel.DataUnit _data
            , int _roleFirePower)
        {
            Data_Single_Section_2 sectionData = _data.SectionData;


            // 記住火力值
            this.mRoleFirePower = _roleFirePower;

            // Cells are reused, so an icon load still pending for the row's previous stage is
            // cancelled: the row keeps one loader, and its Load stops the load before.
            if(mLastSetIconUnit != null)
            {
                mLastSetIconUnit.Cancel();
            }

            string file_path = string.Format("pic/pve/pic_{0}", sectionData.小節插圖);
            // The loader is created on first use and reused for every later SetData on this row.
            if (mBgLoader == null)
            {
                mBgLoader = new FastestIconLoader(m_BgImage, Undead.Instance, IconLoadPreAction.Keep);
            }
            mBgLoader.Load(file_path, string.Empty);


            mTitle = Localization.Utility.GetSectionName(sectionData);
            RefreshTitle();
            // 關卡故事
            m_Texts.SectionStory.text = Localization.GetFormat("小節故事/{0}/{1}_{2}", sectionData.誰的關卡, sectionData.關卡章, sectionData.關卡節);
            //建議火力
            m_Texts.RecommendFP.text = string.Format("{0} : {1}", Localization.Get("介面文字/建議火力"), sectionData.建議火力);
            // 目前火力
            m_Texts.NowFirePower.text = string.Format("{0} : {1}", Localization.Get("介面文字/目前火力", "目前火力"), mRoleFirePower.ToString());
            // The text is green when the player's power meets the recommendation and red
            // otherwise. For example, a recommendation of 500 is green with power 500 and red with
            // power 499.
            if (sectionData.建議火力 <= mRoleFirePower)
            {
                m_Texts.NowFirePower.color = new Color(102.0f / 255.0f, 1.0f, 0.0f);
            }
            else
            {
                m_Texts.NowFirePower.color = new Color(1.0f, 0.0f, 0.0f);
            }

            StageData stageData = ClientData.Instance.Stages.GetStageData(sectionData);
            // The lock overlay and the stars follow the stage's unlock state. Locked stages pass
            // -1 to SetStar instead of their medal value.
            m_LockObject.SetActive(!stageData.IsUnlock);
            if (stageData.IsUnlock)
            {
                m_Stars.SetStar(stageData.Medal);
            }
            else
            {
                m_Stars.SetStar(-1);
            }
        }

        void OnButtonClick()
        {
            Event_OnClick(this);
        }

        [Serializable]
        class Texts
        {
            public Text Title;
            public Text SectionStory;
            public Text RecommendFP;
            public Text NowFirePower;
        }
    }
}
