/*
 * A full-screen dialog listing who supported the player's material request, one row per
 * WeaponMaterialSupportData. Show takes the list as its first argument, or keeps the previous list
 * (or an empty one) when called without arguments. It then opens the dialog and reloads the
 * scroller, which reads rows back through this delegate.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialGetSupportModal : FullScreenDialog, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private WeaponMaterialGetSupportModalCell m_Prefab;
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        private List<WeaponMaterialSupportData> mData;

        protected override void Start()
        {
            base.Start();

            this.m_EnhancedScroller.Delegate = this;
        }

        public override void Show(params object[] args)
        {
            try
            {
                if (args.Length > 0)
                {
                    mData = args[0] as List<WeaponMaterialSupportData>;
                }
                else
                {
                    // Reopening without arguments keeps the last list, so the same entries
                    // reappear; the first such call starts from an empty list.
                    mData = mData ?? new List<WeaponMaterialSupportData>();
                }
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }

            base.Show(args);

            // The reload comes after base.Show, so the scroller rebuilds its rows from the mData
            // just set.
            this.m_EnhancedScroller.ReloadData();
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return mData.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height of 70.
            return 70f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(this.m_Prefab) as WeaponMaterialGetSupportModalCell;
            cellView.UpdateData(mData[dataIndex]);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = GameObject.Instantiate<WeaponMaterialGetSupportModalCell>(this.m_Prefab).GetComponent<WeaponMaterialGetSupportModalCell>();

            return cell;
        }
    }
}
