/*
 * Holds one entry of the weapon list: the weapon's details, its owned material count, its
 * selection and notice flags, its state, and its position in the sorted list.
 */
namespace Ixvirex.UI.Lobby.Members
{
    public class WeaponCellData
    {
        public string backpackID;
        public Data_Item Detail;
        public ItemData.LeftTimeType LeftType;
        public int itemRank;
        public int OwnedMaterial;//背包內數量
        public bool selected;
        public bool IsMaterialUpdated;
        public bool IsUpgradable;
        public bool IsExchangeable;
        public MemberItemState State;
        public int CellIndex; //此武器在整個列表裡的index
    }
}
