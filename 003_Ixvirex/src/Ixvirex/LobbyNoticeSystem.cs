/*
 * Keeps the lobby's badge state in two parts. The first is a notice list per item type for newly
 * gained skin or weapon materials. The second is a count of skins and weapons whose exchange
 * requirement the backpack already meets. RecordItemNoticeData fills the lists by scanning the
 * skin and item tables. The Remove methods prune the lists, and the Update methods push the
 * Members or Warehouse page badge through LobbyEventDispatcher. Recording does not refresh the
 * Members badge itself, so UpdateMemberNotice has to follow it for the badge to appear.
 */
using System.Collections.Generic;

namespace Ixvirex
{
    /// <summary>
    /// "New" badges of the lobby: materials just gained that can buy a skin or a weapon, and the
    /// exchange counts of the warehouse. Members and Warehouse page badges follow them.
    /// </summary>
    public class LobbyNoticeSystem
    {
        private readonly ClientData mClient;
        /// <summary>
        /// Holds one list per item type, created the first time it is asked for. Entries are only
        /// emptied and never removed, so a list reference stays valid.
        /// </summary>
        private readonly Dictionary<ItemDataType, List<NoticeData>> mNotices = new Dictionary<ItemDataType, List<NoticeData>>();

        public LobbyNoticeSystem(ClientData _client)
        {
            mClient = _client;
        }

        public int SkinExchangeCount { get; private set; }
        public int WeaponExchangeCount { get; private set; }

        /// <summary>
        /// Never returns null. An unknown type gets a new empty list stored in the map, so even
        /// read-only checks such as IsSkinNotifyOn add entries.
        /// </summary>
        public List<NoticeData> GetNoticeDataList(ItemDataType _type)
        {
            List<NoticeData> list;
            if (!mNotices.TryGetValue(_type, out list))
            {
                list = new List<NoticeData>();
                mNotices[_type] = list;
            }
            return list;
        }

        /// <summary>A skin or weapon material went into the backpack: note what it can be exchanged for.</summary>
        public void RecordItemNoticeData(ItemData _item)
        {
            // An item without a table row records nothing.
            if (_item.Detail == null)
            {
                return;
            }
            // The item's type column chooses the scan. Any type other than the two material types
            // records nothing.
            var type = (ItemDataType)_item.Detail.道具類別;
            if (type == ItemDataType.SkinMaterial)
            {
                // One material may unlock several skins, so each matching skin gets its own
                // notice, keyed by its role.
                foreach (Data_Character_Skin skin in Data.Skin.rawData.Values)
                {
                    if (skin.RequireMaterial == _item.Id)
                    {
                        Add(new SkinNoticeData(type, _item.Id) { Role = skin.RoleName, Skin = skin.SkinModel });
                    }
                }
            }
            else if (type == ItemDataType.WeaponMaterial)
            {
                foreach (Data_Item weapon in Data.Item.rawData.Values)
                {
                    if (weapon.兌換道具編號 == _item.Id)
                    {
                        // Role holds the weapon kind, which a character's 武器 names.
                        Add(new WeaponNoticeData(type, _item.Id) { Role = weapon.物品類型, WeaponID = weapon.Id, WType = weapon.道具類別 });
                    }
                }
            }
        }

        /// <summary>
        /// Clears the item from every type's list. Unlike the typed overload, it leaves the Members
        /// badge as it was.
        /// </summary>
        public void RemoveNoticeData(string _itemID)
        {
            foreach (List<NoticeData> list in mNotices.Values)
            {
                list.RemoveAll(n => n.ItemID == _itemID);
            }
        }

        public void RemoveNoticeData(string _itemID, ItemDataType _type)
        {
            GetNoticeDataList(_type).RemoveAll(n => n.ItemID == _itemID);
            UpdateMemberNotice();
        }

        public bool IsSkinNotifyOn(string _role)
        {
            return GetNoticeDataList(ItemDataType.SkinMaterial).Exists(n => n.Role == _role);
        }

        public bool IsWeaponNotifyOn(string _weaponKind)
        {
            // Weapon notices store the weapon kind in Role, so this matches on kind rather than on
            // a character name.
            return GetNoticeDataList(ItemDataType.WeaponMaterial).Exists(n => n.Role == _weaponKind);
        }

        public void UpdateMemberNotice()
        {
            // This can turn the badge on or off. CheckToHideMemberNotice, by contrast, only ever
            // turns it off.
            bool any = GetNoticeDataList(ItemDataType.SkinMaterial).Count > 0 || GetNoticeDataList(ItemDataType.WeaponMaterial).Count > 0;
            LobbyEventDispatcher.SetPageNotice(LobbyPage.Members, any);
        }

        /// <summary>Clears the Members badge once nothing new is left.</summary>
        public void CheckToHideMemberNotice()
        {
            if (GetNoticeDataList(ItemDataType.SkinMaterial).Count == 0 && GetNoticeDataList(ItemDataType.WeaponMaterial).Count == 0)
            {
                LobbyEventDispatcher.SetPageNotice(LobbyPage.Members, false);
            }
        }

        /// <summary>Skins of the skin mall not owned yet whose material count is reached.</summary>
        public void UpdateSkinExchangeCount()
        {
            int count = 0;
            foreach (SkinData skin in mClient.MallSkins)
            {
                RoleData role;
                // A skin is skipped when it has no detail row, needs no material, or belongs to a
                // known role that already owns it. A role missing from Roles does not cause a
                // skip.
                if (skin.SkinDetail == null || string.IsNullOrEmpty(skin.RequireMaterial)
                    || (mClient.Roles.TryGetValue(skin.SkinDetail.RoleName, out role) && role != null && role.HasSkin(skin.SkinDetail.SkinModel)))
                {
                    continue;
                }
                // RequireCount is converted with Tools.ToSingle before the comparison. For
                // example, 3 materials in the backpack against a required 3 counts the skin.
                if (mClient.GetItemCountInBackpack(skin.RequireMaterial) >= Tools.ToSingle(skin.RequireCount))
                {
                    count++;
                }
            }
            SkinExchangeCount = count;
            UpdateWarehouseNotice();
        }

        /// <summary>Weapons open for exchange whose part count is reached.</summary>
        public void UpdateWeaponExchangeCount()
        {
            int count = 0;
            foreach (Data_Item item in Data.Item.rawData.Values)
            {
                // Counts rows whose type column equals 11, whose exchange flag is 1 and whose
                // exchange item is set, but only when the backpack holds at least the required
                // amount.
                if (item.道具類別 == 11 && item.是否開放兌換 == 1 && !string.IsNullOrEmpty(item.兌換道具編號)
                    && mClient.GetItemCountInBackpack(item.兌換道具編號) >= item.所需數量)
                {
                    count++;
                }
            }
            WeaponExchangeCount = count;
            UpdateWarehouseNotice();
        }

        public void UpdateWeaponUpgradableCount()
        {
            UpdateMemberNotice();
        }

        private void Add(NoticeData _notice)
        {
            List<NoticeData> list = GetNoticeDataList(_notice.Type);
            // A notice is added once per item ID and role pair, so recording the same material
            // twice creates no duplicate.
            if (!list.Exists(n => n.ItemID == _notice.ItemID && n.Role == _notice.Role))
            {
                list.Add(_notice);
            }
        }

        private void UpdateWarehouseNotice()
        {
            // Both Update*Count methods call this after storing their count. The Warehouse badge
            // stays on while either count is above zero.
            LobbyEventDispatcher.SetPageNotice(LobbyPage.Warehouse, SkinExchangeCount > 0 || WeaponExchangeCount > 0);
        }
    }
}
