/*
 * A scroller cell for one ItemSourceData entry: it shows the entry's name and loads its icon
 * through IconLoader. A click runs the entry's CellClickAction. RefreshData stores the entry,
 * creates the loader the first time, and redraws.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class ItemSourceCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private Button m_Button;            //Cell功能的按鈕
        [SerializeField]
        private RawImage m_IconImage;
        [SerializeField]
        private Text m_NameText;

        //ui data
        private ItemSourceData mStageInfo;
        private IconLoader mIconLoader;

        #region Monobehaviours
        private void Awake()
        {
            this.m_Button.onClick.AddListener(CellButton_OnClick);
        }
        private void OnDestroy()
        {
            this.m_Button.onClick.RemoveListener(CellButton_OnClick);
        }
        #endregion

        #region Cell event
        /// <summary>
        /// 點擊Cell的button回傳事件
        /// </summary>
        private void CellButton_OnClick()
        {
            if (this.mStageInfo.CellClickAction != null)
                this.mStageInfo.CellClickAction();
        }
        #endregion

        #region Data refresh
        /// <summary>
        /// 更新關卡資訊
        /// </summary>
        /// <param name="_source"></param>
        public void RefreshData(ItemSourceData _source , MonoBehaviour _loader)
        {
            this.mStageInfo = _source;
            // The loader is created only once per cell, so later refreshes keep the MonoBehaviour
            // that was passed first.
            if (this.mIconLoader == null)
                this.mIconLoader = new IconLoader(this.m_IconImage, _loader, IconLoadPreAction.Default);

            this.RefreshCellView();
        }

        /// <summary>
        /// 刷新ScrollCell的ui畫面
        /// </summary>
        public override void RefreshCellView()
        {
            this.m_NameText.text = this.mStageInfo.Name;
            // Loads the entry's icon path through the loader, with an empty string as the second
            // argument.
            this.mIconLoader.Load(this.mStageInfo.IconPath, string.Empty);
        }
        #endregion
    }
}
