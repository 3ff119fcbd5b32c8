/*
 * Holds the item type and id that a notice is about, plus a settable role; SkinNoticeData adds a
 * skin and WeaponNoticeData a weapon type and weapon id. Type and ItemID can only be set by the
 * base constructor or subclasses.
 */
namespace Ixvirex
{
    public abstract class NoticeData
    {
        public NoticeData(ItemDataType _type, string _itemID)
        {
            Type = _type;
            ItemID = _itemID;
        }

        public ItemDataType Type { get; protected set; }
        public string ItemID { get; protected set; }
        public string Role { get; set; }
    }

    public class SkinNoticeData : NoticeData
    {
        public SkinNoticeData(ItemDataType _type, string _itemID) : base(_type, _itemID) { }

        public string Skin { get; set; }
    }

    public class WeaponNoticeData : NoticeData
    {
        public WeaponNoticeData(ItemDataType _type, string _itemID) : base(_type, _itemID) { }

        public int WType { get; set; }
        public string WeaponID { get; set; }
    }
}
