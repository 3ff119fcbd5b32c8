/*
 * Declares a scroller panel that rebuilds data, selects or reloads at a cell index and refreshes
 * detail, alongside an item source struct and a weapon demo position enum.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby {
    internal interface IScrollerPanel {
        void RebuildData();
        void SetCellSeleted(int index);
        void ReloadScroller(int index);
        void RefreshDetail();
    }

    public struct ItemSourceData {
        public string IconPath;
        public string Name;
        public UnityAction CellClickAction;
    }
    /// <summary>
    /// 決定武器在範例模型的位置
    /// </summary>
    public enum WeaponDemoPos {
        Store,
        Aresnal,
        Warehouse
    }
}
