/*
 * Renders one row of a two-column weapon picker, with a left and a right CellView slot. Each slot
 * shows one CellData entry: either a weapon in the player's backpack (mall is null) or a mall item
 * for sale. The owning scroller delegate calls UpdateData with the two entries and the current
 * role, which stores them and redraws both slots through RefreshCellView; the same path runs again
 * whenever a recycled row is reused. Clicks are forwarded through CellClicked with the slot's
 * CellData, so selection lives on the shared CellData objects rather than in the cell. Each icon
 * is loaded once per CellData by a coroutine and cached on that data.
 */
namespace Ixvirex
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    using EnhancedUI.EnhancedScroller;

    [AddComponentMenu("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayWeaponChangeCell")]
    public class MultiPlayWeaponChangeCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private CellView m_LeftCell;

        [SerializeField]
        private CellView m_RightCell;

        /// <summary>
        /// Role whose lowercased Name both slots use to tell whether a backpack weapon is equipped
        /// by it; it is set only by UpdateData, so RefreshCellView needs UpdateData to have run
        /// first.
        /// </summary>
        private RoleData mRole;

        /// <summary>
        /// Raised with the clicked slot's CellData; the panel subscribes once per instantiated
        /// cell.
        /// </summary>
        public event UnityAction<CellData> CellClicked;

        void Awake()
        {
            // Listeners are added once per component lifetime; a recycled cell keeps them and only
            // its data changes.
            m_LeftCell.button.onClick.AddListener(LeftCell_OnClick);
            m_RightCell.button.onClick.AddListener(RightCell_OnClick);
        }

        void OnDestroy()
        {
            m_LeftCell.button.onClick.RemoveListener(LeftCell_OnClick);
            m_RightCell.button.onClick.RemoveListener(RightCell_OnClick);

            // Clearing the event drops every subscriber, including the panel's handler, so a
            // destroyed cell keeps no delegates to it.
            CellClicked = null;
        }

        private void LeftCell_OnClick()
        {
            if (CellClicked != null)
            {
                CellClicked(m_LeftCell.data);
            }
        }

        private void RightCell_OnClick()
        {
            if (CellClicked != null)
            {
                CellClicked(m_RightCell.data);
            }
        }

        /// <summary>
        /// right is null for the last row of an odd-length list, and RefreshViewByData then hides
        /// that slot's button.
        /// </summary>
        public void UpdateData(CellData left, CellData right, RoleData role)
        {
            m_LeftCell.data = left;
            m_RightCell.data = right;
            mRole = role;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            // The name is lowercased here because RefreshViewByData compares it with
            // weapon.EquipedCharacter.ToLower() using a case-sensitive Equals.
            m_LeftCell.RefreshViewByData(mRole.Name.ToLower());
            m_RightCell.RefreshViewByData(mRole.Name.ToLower());
        }

        /// <summary>
        /// Serializable holder of one slot's inspector-wired widgets; it is not a MonoBehaviour, so
        /// its icon coroutine is started on ClientData.Instance.
        /// </summary>
        [Serializable]
        private class CellView
        {
            public Button button;
            public Image selectedImage;
            public RawImage iconImage;
            public Image tagImage;
            public Image priceIconImage;
            public Text priceText;
            public Text nameText;
            public Image rankImage;
            public Image equipedImage;
            public Text equipedText;

            /// <summary>
            /// Not serialized: it is assigned at runtime by UpdateData and shared with the panel's
            /// list, so the selected, downloaded and icon values written on it outlive row
            /// recycling.
            /// </summary>
            [NonSerialized]
            public CellData data;

            /// <summary>
            /// Colors for the equipped, expired and remaining-time label; these defaults apply only
            /// until they are overridden in the inspector.
            /// </summary>
            [SerializeField]
            private Color m_EquippingTxtColor = Color.black;

            [SerializeField]
            private Color m_ExpiredTxtColor = Color.white;

            [SerializeField]
            private Color m_EquippingBgColor = Color.white;

            [SerializeField]
            private Color m_ExpiredBgColor = Color.red;

            [SerializeField]
            private Color m_NotExpiredTxtColor = Color.white;

            [SerializeField]
            private Color m_NotExpiredBgColor = new Color(0, 0.47f, 0.78f);

            /// <summary>
            /// Null data hides the whole button. For a backpack weapon the label follows this
            /// priority: equipped by this role, then expired, then remaining time for a timed
            /// weapon, otherwise hidden for a permanent one. For example, an expired weapon that
            /// this role still equips shows the equipped text. For a mall item the price and tag
            /// are shown and the label is hidden.
            /// </summary>
            public void RefreshViewByData(string role)
            {
                if (data != null)
                {
                    if (data.selected)
                    {
                        selectedImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                        selectedImage.color = Color.white;
                        selectedImage.rectTransform.sizeDelta = Lobby.CELL_SELECTED_SIZE;
                    }
                    else
                    {
                        selectedImage.sprite = SpriteSheet.GetSprite("empty");
                        selectedImage.color = Color.gray;
                        selectedImage.rectTransform.sizeDelta = Lobby.CELL_UNSELECTED_SIZE;
                    }

                    // A null mall marks a backpack entry; a non-null mall marks a shop entry,
                    // whose price is read from Sells[0].
                    if (data.mall == null)
                    {
                        var weapon = ClientData.Instance.GetItemInBackpack(data.id) as WeaponItem;
                        if (weapon != null)
                        {
                            button.gameObject.SetActive(true);
                            tagImage.enabled = false;
                            priceIconImage.enabled = false;
                            priceText.enabled = false;

                            if (data.downloaded)
                            {
                                iconImage.enabled = true;
                                iconImage.texture = data.icon;
                                iconImage.color = Color.white;
                            }
                            else
                            {
                                // downloaded is set before the load starts so that later refreshes
                                // of the same CellData do not start a second coroutine; the
                                // texture arrives asynchronously and is cached in data.icon.
                                data.downloaded = true;
                                iconImage.enabled = false;
                                ClientData.Instance.StartCoroutine(LoadIcon(this));
                            }

                            // A weapon without Detail falls back to rank 0.
                            rankImage.sprite = Lobby.GetWeaponRankSprite(weapon.Detail == null ? 0 : weapon.Detail.品級);

                            nameText.text = Localization.Get(string.Format("道具名稱/{0}", weapon.Id));

                            if (role.Equals(weapon.EquipedCharacter.ToLower()))
                            {
                                equipedText.text = Localization.Get("調整武器/介面訊息4");
                                equipedImage.enabled = true;
                                equipedText.enabled = true;
                                equipedImage.color = m_EquippingBgColor;
                                equipedText.color = m_EquippingTxtColor;
                            }
                            else if (weapon.IsExpired() == true)
                            {
                                equipedImage.enabled = true;
                                equipedText.enabled = true;
                                equipedText.text = Localization.Get("介面文字/過期");
                                equipedImage.color = m_ExpiredBgColor;
                                equipedText.color = m_ExpiredTxtColor;
                            }
                            else if (weapon.LeftType != WeaponItem.LeftTimeType.Forever)
                            {
                                var time = weapon.GetRemainTime();
                                // Above 86400 the remaining time is formatted with
                                // TimeTool.GetDays, otherwise with TimeTool.GetHours; for example,
                                // 90000 takes the days format and 3600 the hours format.
                                if (time > 86400d)
                                {
                                    equipedText.text = string.Format(Localization.Get("介面文字/武器期限2"), TimeTool.GetDays(time));
                                }
                                else
                                {
                                    equipedText.text = string.Format(Localization.Get("介面文字/武器期限小時2"), TimeTool.GetHours(time));
                                }

                                equipedText.color = m_NotExpiredTxtColor;
                                equipedImage.color = m_NotExpiredBgColor;
                                equipedImage.enabled = true;
                                equipedText.enabled = true;
                            }
                            else
                            {
                                equipedImage.enabled = false;
                                equipedText.enabled = false;
                                equipedImage.color = m_EquippingBgColor;
                                equipedText.color = m_EquippingTxtColor;
                            }

                            return;
                        }
                    }
                    else
                    {
                        equipedImage.enabled = false;
                        equipedText.enabled = false;
                        Data_Item data_item;
                        if (Data.Item.rawData.TryGetValue(data.id, out data_item) && data_item != null)
                        {
                            button.gameObject.SetActive(true);
                            nameText.enabled = true;
                            rankImage.enabled = true;
                            tagImage.enabled = true;
                            priceIconImage.enabled = true;
                            priceText.enabled = true;
                            // The diamond price takes precedence over gold; when both are 0,
                            // priceText keeps whatever it showed before.
                            if (data.mall.Sells[0].PriceDiamond > 0)
                            {
                                priceText.text = string.Format("x{0}", data.mall.Sells[0].PriceDiamond);
                            }
                            else if (data.mall.Sells[0].PriceGold > 0)
                            {
                                priceText.text = string.Format("x{0}", data.mall.Sells[0].PriceGold);
                            }
                            if (data.downloaded)
                            {
                                iconImage.enabled = true;
                                iconImage.texture = data.icon;
                                iconImage.color = Color.white;
                            }
                            else
                            {
                                data.downloaded = true;
                                iconImage.enabled = false;
                                ClientData.Instance.StartCoroutine(LoadIcon(this));
                            }
                            rankImage.sprite = Lobby.GetWeaponRankSprite(data_item == null ? 0 : data_item.品級);
                            nameText.text = Localization.Get(string.Format("道具名稱/{0}", data_item.Id));
                        }
                        else
                        {
                            // An id missing from the item table keeps the button visible but hides
                            // the name and rank.
                            nameText.enabled = false;
                            rankImage.enabled = false;
                        }
                    }
                    return;
                }

                button.gameObject.SetActive(false);
            }

            /// <summary>
            /// Resolves the entry's Data_Item, through the backpack entry's Detail or through the
            /// item table for mall entries, then loads that item's icon from the bundle and stores
            /// the texture on the CellData captured at the start.
            /// </summary>
            private IEnumerator LoadIcon(CellView view)
            {
                Data_Item item = null;
                // Captured before the yield because the scroller may recycle this view for another
                // entry while the load is pending; the texture still goes to the entry that asked
                // for it.
                var requested = view.data;

                if (view.data.mall == null)
                {
                    var weaponData = ClientData.Instance.GetItemInBackpack(view.data.id);
                    if (weaponData != null)
                    {
                        item = weaponData.Detail;
                    }
                }
                else
                {
                    Data.Item.rawData.TryGetValue(view.data.id, out item);
                }

                if (item != null)
                {
                    var iconPath = string.Format("pic/item/{0}", item.ICON圖號);
                    var loadUnit = AssetManUtility.LoadIconFromBundle(iconPath);
                    yield return loadUnit.Wait();

                    requested.icon = loadUnit.Texture;

                    // The texture is applied only if the view still shows the same id; otherwise
                    // the cached icon is used the next time that entry is drawn.
                    if (view.data != null && string.Equals(requested.id, view.data.id))
                    {
                        iconImage.enabled = true;
                        iconImage.texture = requested.icon;
                        iconImage.color = Color.white;
                    }
                }
            }
        }

        /// <summary>
        /// Per-entry model shared by the panel's list and the cell views; id is the item id used
        /// for the backpack and item-table lookups.
        /// </summary>
        public class CellData
        {
            public string id;
            public bool selected;
            public bool downloaded;
            public Texture2D icon;
            public MallItemData mall;
        }
    }
}
