/*
 * Row model for a weapon exchange cell: item record, selection flag, owned material count.
 */
namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    /// <summary>
    /// 製作武器滾動格用的資料格式
    /// </summary>
    public class WeaponCellData
    {
        public Data_Item data;
        public bool selected;
        public int exchange_parts_owns;
    }
}
