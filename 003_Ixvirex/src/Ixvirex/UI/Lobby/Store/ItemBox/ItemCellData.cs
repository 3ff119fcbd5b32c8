/*
 * Per-row state for the store item list: item type, backpack key and selection flag.
 */
using System;

namespace Ixvirex.UI.Lobby.Store.ItemBox
{
    public class ItemCellData
    {
        public int Type;
        public string BackpackId;
        public bool Selected;
    }
}
