/*
 * Lists the FrontCellData entries passed as the first Show argument, using an EnhancedScroller
 * that has this dialog as its delegate. Each visible row is a FrontMissionCell taken from the
 * scroller and filled from the list. An empty list shows a fixed error text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using System;
namespace Ixvirex.UI.Lobby.Mission
{
    public class FrontMissionModal : FullScreenDialog , IEnhancedScrollerDelegate
    {
        [SerializeField]EnhancedScroller m_Scroller;
        [SerializeField]FrontMissionCell m_CellPrefab;
        [SerializeField]Text m_ErrorText;
        List<FrontCellData> mData = new List<FrontCellData>();
        protected override void Awake()
        {
            base.Awake();
            m_Scroller.Delegate = this;
            m_ConfirmTitle.text = Ixvirex.Localization.Get("介面文字/確認");
            
        }


        public override void Show(params object[] args)
        {
            try
            {
                base.Show(args);
                // The field now refers to the caller's list. ReloadData must come after this
                // assignment so the cell count is read from the new list.
                mData = (List<FrontCellData>)args[0];
                m_Scroller.ReloadData();
                m_Scroller.ScrollPosition = 1;
                m_ErrorText.text = mData.Count > 0 ? string.Empty : "找不到前置任務資料";
            }
            catch(Exception e)
            {
                DebugHelper.LogException(e);
            }
        }
        
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count();
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has a fixed size of 100, whatever its text.
            return 100;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller returns a reused or new cell for the prefab, so UpdateData has to reset
            // every field it shows.
            FrontMissionCell cell = (FrontMissionCell)scroller.GetCellView(m_CellPrefab);
            cell.UpdateData(mData[dataIndex]);
            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            return Instantiate(prefab);
        }
    }
}
