/*
 * Shows a lucky bag's name, description and reward list, and acts as the delegate for its
 * EnhancedScroller. Show finds the bag through the item's 道具常數1 field, copies its contents into
 * mContent and reloads the scroller. The delegate methods group the contents into rows of three:
 * GetCellView packs each row into the shared mViewData array and passes it to a LuckyBagCellView.
 * Each newly instantiated cell is reported through Event_CreateCellView.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex.UI.Lobby.Store.ItemBox.LuckyBag;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreLuckyBagDetailPanel")]
    public class StoreLuckyBagDetailPanel : PanelEx, IEnhancedScrollerDelegate
    {
        #region Events
        /// <summary>
        /// Raised with the GameObject of each newly instantiated cell; recycled cells do not raise
        /// it.
        /// </summary>
        public event Action<GameObject> Event_CreateCellView;
        #endregion Events

        #region SerializeFields
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_DescriptionText;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;
        #endregion SerializeFields

        #region Fields

        /// <summary>
        /// Flat list of the bag's contents; each row reads three consecutive entries.
        /// </summary>
        private readonly List<Data_LuckyBag.Content> mContent = new List<Data_LuckyBag.Content>();

        /// <summary>
        /// One buffer serves every row, because the cell reads the entries during UpdateData and
        /// does not keep the array.
        /// </summary>
        private Data_LuckyBag.Content[] mViewData = new Data_LuckyBag.Content[3];

        #endregion Fields

        #region Methods

        #region MonoBehaviour Callback
        protected override void Awake()
        {
            // Registers this panel as the scroller's delegate before any data is loaded.
            m_EnhancedScroller.Delegate = this;
        }
        #endregion MonoBehaviour Callback

        public override void Show(params object[] args)
        {
            try
            {
                Data_Item itemData = (Data_Item)args[0];

                // Any exception from this lookup or the steps after it is logged, and the canvas
                // is not enabled.
                Data_LuckyBag luckyBag = Data.LuckyBag.rawData[itemData.道具常數1];

                // Text Setup
                m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", itemData.Id));
                m_DescriptionText.text = Localization.Get(string.Format("tip/{0}", itemData.Id));

                RebuildData(luckyBag);

                m_Canvas.enabled = true;
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        private void RebuildData(Data_LuckyBag bag)
        {
            mContent.Clear();

            // A null bag leaves the list empty, which gives zero rows.
            if (bag != null)
            {
                mContent.AddRange(bag.content);
            }

            m_EnhancedScroller.ReloadData();
            // A normalized position of 1 is the top, so a newly shown bag starts at its first row.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
        }

        #region IEnhancedScrollerDelegate Implementation
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Ceiling division by three: 7 items give 7/3 = 2 plus 1 for the remainder, so 3 rows;
            // 0 items give 0 rows.
            return mContent.Count / 3 + (mContent.Count % 3 > 0 ? 1 : 0);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height.
            return 280;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            LuckyBagCellView cell = scroller.GetCellView(m_CellPrefab) as LuckyBagCellView;

            // The row index becomes the index of its first entry, e.g. row 2 starts at 6. With 7
            // items, row 2 fills the buffer with entry 6, null, null.
            dataIndex *= 3;
            mViewData[0] = mContent[dataIndex];
            for (int i = 1; i < 3; i++)
            {
                dataIndex++;
                mViewData[i] = dataIndex < mContent.Count ? mContent[dataIndex] : null;
            }

            cell.UpdateData(mViewData, this);

            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // Always instantiates m_CellPrefab, whatever prefab the scroller passes in.
            LuckyBagCellView cell = (Instantiate(m_CellPrefab) as EnhancedScrollerCellView).GetComponent<LuckyBagCellView>();

            if(Event_CreateCellView != null)
            {
                Event_CreateCellView(cell.gameObject);
            }

            return cell;
        }
        #endregion

        #endregion Methods
    }
}
