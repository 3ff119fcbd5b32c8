/*
 * A scroller cell for one stage: it shows the name as character, chapter and section, and loads
 * the stage illustration from a bundle. A click raises CellClicked with the stage data. Cells are
 * recycled, so LoadIcon sets the texture only when the stage ID it loaded still matches the cell's
 * current stage.
 */
using EnhancedUI.EnhancedScroller;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    /// <summary>
    /// 關卡來源Cell腳本
    /// </summary>
    public class ItemInStageCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private Button m_Button;            //Cell功能的按鈕
        [SerializeField]
        private RawImage m_IconImage;       //關卡的圖
        [SerializeField]
        private Text m_NameText;            //關卡的名稱

        /// <summary>
        /// Subscribers receive the stage this cell currently shows; OnDestroy drops all of them.
        /// </summary>
        public event UnityAction<Data_Single_Section_2> CellClicked;
        private Data_Single_Section_2 mStageInfo;

        #region Monobehaviours
        private void Awake()
        {
            this.m_Button.onClick.AddListener(CellButton_OnClick);
        }
        private void OnDestroy()
        {
            this.m_Button.onClick.RemoveListener(CellButton_OnClick);

            if (this.CellClicked != null)
                this.CellClicked = null;
        }
        #endregion

        #region Cell event
        /// <summary>
        /// 點擊Cell的button回傳事件
        /// </summary>
        private void CellButton_OnClick()
        {
            if (this.CellClicked != null)
                this.CellClicked(this.mStageInfo);
        }
        #endregion

        #region Data refresh
        /// <summary>
        /// 更新關卡資訊
        /// </summary>
        /// <param name="stage"></param>
        public void RefreshData(Data_Single_Section_2 stage)
        {
            // This must be set before RefreshCellView or a click, since both read it.
            this.mStageInfo = stage;
            this.RefreshCellView();
        }

        /// <summary>
        /// 刷新ScrollCell的ui畫面
        /// </summary>
        public override void RefreshCellView()
        {
            this.m_NameText.text = string.Format("{0} {1}-{2}",
                        Localization.Get(string.Format("角色名稱/{0}", this.mStageInfo.誰的關卡))
                        , this.mStageInfo.關卡章, this.mStageInfo.關卡節);
            // Started on ClientData.Instance, so the load is not tied to this cell's own lifetime.
            ClientData.Instance.StartCoroutine(this.LoadIcon(this.mStageInfo));
        }

        /// <summary>
        /// 讀取icon
        /// </summary>
        /// <param name="stage">關卡Data</param>
        /// <returns></returns>
        private IEnumerator LoadIcon(Data_Single_Section_2 stage)
        {
            // Builds the bundle path "pve/" plus the stage's illustration name, the same path
            // ItemDetailDialog uses for stage sources.
            var path = string.Format("pve/{0}", stage.小節插圖);
            var _unit = AssetManUtility.LoadIconFromBundle(path);
            yield return _unit.Wait();

            //Icon有讀到 而且讀到的關卡和Cell目前要顯示的是同樣的關卡
            if (_unit.Texture != null && stage.Id == this.mStageInfo.Id)
            {
                m_IconImage.texture = _unit.Texture;
            }
        }
        #endregion
    }
}
