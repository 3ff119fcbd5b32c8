/*
 * Makes itself the delegate of its product scroller. Show scrolls to the top, runs RebuildProducts
 * and reloads the data. GetNumberOfCells returns 0, so the reload requests no cells. Exceptions
 * thrown inside Show are caught and dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Iap;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.Iap
{
    [AddComponentMenu("GunsRush/UI/Lobby/Iap/IapProductSelectPanel")]
    public class IapProductSelectPanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField] private EnhancedScroller m_EnhancedScroller;
        [SerializeField] private IapProductCell m_CellPrefab;

        protected override void Awake()
        {
            // Must be set before any ReloadData, since the scroller asks this delegate for counts
            // and cells.
            m_EnhancedScroller.Delegate = this;
        }

        public override void Show(params object[] args)
        {
            try
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
                RebuildProducts();
                ReloadData(1);
            }
            catch (Exception)
            {
            }
        }

        public override void Hide()
        {
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return 0;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // The same fixed row height of 288 that IapPanel uses.
            return 288f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            IapProductCell cell = scroller.GetCellView(m_CellPrefab) as IapProductCell;
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            // New cells come from the prefab with no click handler attached.
            IapProductCell cell = Instantiate(prefab).GetComponent<IapProductCell>();
            return cell;
        }

        private void CellButton_OnClick()
        {
        }

        private void RebuildProducts()
        {
        }

        private void ReloadData(int type)
        {
            m_EnhancedScroller.ReloadData();
        }
    }
}
