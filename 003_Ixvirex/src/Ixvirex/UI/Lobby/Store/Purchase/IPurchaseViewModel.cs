/*
 * Purchase view model: a cell data list, an item id, a settable selected index, variadic loading,
 * buy and destroy.
 */
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.Store.Purchase {
	public interface IPurchaseViewModel
	{
		List<PurchaseItemCellData> CellDatas{ get;}
        string ItemID { get; }
		int SelectedIndex{ get;set;}
		void Destroy();
		void LoadData(params object[] args);
		void Buy();
	}
}
