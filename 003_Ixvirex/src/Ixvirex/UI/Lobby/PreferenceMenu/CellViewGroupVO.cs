/*
 * Data for one scroller row: the base index is the row's index, and it adds the row's cell count
 * and per-cell data.
 */
using Ixvirex.UI.NormalScroller;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class CellViewGroupVO : ContentBaseData
    {
        public CellViewGroupVO(int _itemCount, int _dataGroupIndex, CellViewVO[] _dataList) : base(_dataGroupIndex)
        {
            ItemCount = _itemCount;
            DataList = _dataList;
        }

        public int ItemCount { get; private set; }

        public CellViewVO[] DataList { get; private set; }
    }
}
