/*
 * Cell data carrying only the index stored by the base class.
 */
using Ixvirex.UI.NormalScroller;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class CellViewVO : ContentBaseData
    {
        public CellViewVO(int _dataIndex) : base(_dataIndex)
        { }
    }
}
