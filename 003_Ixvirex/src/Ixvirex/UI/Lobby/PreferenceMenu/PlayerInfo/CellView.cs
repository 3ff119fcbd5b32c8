/*
 * Base cell view for the battle record: SetData stores the entry, then calls the virtual hook that
 * each subclass overrides to fill its widgets.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class CellView : EnhancedScrollerCellView
    {
        protected BattleRecordModel.IData mData;

        public void SetData(BattleRecordModel.IData _data)
        {
            mData = _data;
            SetData_Internal(mData);
        }

        protected virtual void SetData_Internal(BattleRecordModel.IData _data) { }
    }
}
