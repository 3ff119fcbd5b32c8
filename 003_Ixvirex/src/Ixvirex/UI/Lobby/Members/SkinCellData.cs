/*
 * Holds one skin row's display state: ownership, equipped flag, selection, material counts and its
 * skin data row.
 */
namespace Ixvirex.UI.Lobby.Members
{
    public class SkinCellData
    {
        public string id;
        public int equiped; //0.未裝備造型 1.目前使用中
        public bool owned;
        public bool selected;
        public int MaterialCount;
        public int RequireCount;
        /// <summary>
        /// Set when a lobby notice matches this skin and role; cleared, with the notice removed,
        /// once selected.
        /// </summary>
        public bool IsUpdated;
        public Data_Character_Skin Detail;
        public string roleId;
        public string roleName;
    }
}
