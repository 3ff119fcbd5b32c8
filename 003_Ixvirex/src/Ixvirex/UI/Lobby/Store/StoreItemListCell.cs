/*
 * Drives one row of a scroller grid made of a fixed set of StoreItemCell children: Awake, Update
 * and OnDestroy are forwarded to each cell, UpdateData gives each cell its slot from a
 * StoreItemRowDatas, and RefreshCellView refreshes the cells one per frame in a coroutine.
 * StoreItemCellViewData holds one item's display and purchase state, and StoreItemRowDatas groups
 * these into a row. UpdateData must run before RefreshCellView, because the refresh does nothing
 * until a coroutine host has been set.
 */
using System.Collections;
using Ixvirex.UI.Lobby.Store.ItemBox;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreItemListCell")]
    public class StoreItemListCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private StoreItemCell[] m_StoreItems = null;

        private StoreItemRowDatas mRowData = null;
        /// <summary>
        /// Coroutine host passed in by UpdateData; the refresh coroutine runs on it rather than on
        /// this row.
        /// </summary>
        private MonoBehaviour mProcessMono = null;
        /// <summary>
        /// Handle of the running refresh, kept so that a new refresh can stop the previous one
        /// first.
        /// </summary>
        private Coroutine mRefreshCo = null;

        private void Awake ()
        {
            for (int i = 0; i < m_StoreItems.Length; i++)
                m_StoreItems[i].Init();
        }

        private void Update ()
        {
            for (int i = 0; i < m_StoreItems.Length; i++)
                m_StoreItems[i].Update();
        }

        private void OnDestroy ()
        {
            for (int i = 0; i < m_StoreItems.Length; i++)
                m_StoreItems[i].Destroy();
        }

        public void RegisterCellClickAction (UnityAction<StoreItemCellViewData> _action)
        {
            for(int i = 0; i < m_StoreItems.Length; i++)
                m_StoreItems [i].CellClicked += _action;
        }

        public void UpdateData (StoreItemRowDatas _data, MonoBehaviour _mono)
        {
            mRowData = _data;
            mProcessMono = _mono;
            for (int i = 0; i < m_StoreItems.Length; i++)
            {
                // Cells past the end of the row's array are not updated and keep whatever data
                // they had before.
                if (i >= mRowData.Datas.Length)
                    continue;

                m_StoreItems[i].UpdateData(mRowData.Datas[i], mProcessMono);
            }
        }

        public override void RefreshCellView()
        {
            if (mProcessMono == null)
                return;

            // Stopping the old coroutine keeps two refresh passes from running over the same cells
            // at once.
            if (mRefreshCo != null)
                mProcessMono.StopCoroutine(mRefreshCo);

            mRefreshCo = mProcessMono.StartCoroutine(RefreshCellView_Co());
        }

        private IEnumerator RefreshCellView_Co()
        {
            for (int i = 0; i < m_StoreItems.Length; i++)
            {
                m_StoreItems[i].RefreshCellView();
                // Yielding after each cell spreads the work out: a row of six cells takes six
                // frames to refresh.
                yield return null;
            }

            // Clearing the handle marks that no refresh is running, so the next RefreshCellView
            // has nothing to stop.
            mRefreshCo = null;
        }
    }

    public class StoreItemCellViewData
    {
        public MallItemData.SellInfo[] Sellinfos;
        public Data_Item Detail;
        public Data_DirectPurchase CashDetail;
        public string MallPK;
        public StoreCategory Category;
        public string ID;
        public string Tag;
        public bool Selected;
        public string UntilDate;
        public int LimitedNum;
        public int Rank;
        public bool IsCDOver;
        public int FreeCD;
        public double CDUntil;
        public int RemainCount;

        public bool IsFreeCountDown
        {
            // True while the cooldown has not ended and an end time is set; for example, IsCDOver
            // false and CDUntil 500 give true.
            get { return !IsCDOver && CDUntil > 0d; }
        }

        public bool HasSellInfo
        {
            get { return Sellinfos != null && Sellinfos.Length > 0; }
        }

        public int BuyCount
        {
            // Uses the amount of the first sell entry, or 1 when there are no sell entries.
            get { return HasSellInfo ? Sellinfos[0].Amount : 1; }
        }
    }

    public class StoreItemRowDatas
    {
        public StoreItemCellViewData[] Datas;
    }
}
