/*
 * Drives a weapon-change screen for one role. Show receives a RoleData and looks up the role's
 * current gun to get its weapon type. RebuildData then fills a flat list with that type's backpack
 * weapons, followed by matching mall items. The list is handed to an EnhancedScroller two entries
 * per row through the IEnhancedScrollerDelegate methods, and cell clicks move the selection and
 * refresh the DetailPanel. Equip sends a socket request and waits for the Socket_EquipWeapon
 * callback, while renew opens the shared buy panel. Both socket callbacks are subscribed in Show
 * and removed in Hide, so those two calls must be paired.
 */
namespace Ixvirex
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using EnhancedUI.EnhancedScroller;
    using Ixvirex.UI.Lobby.Members;

    [AddComponentMenu("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayWeaponChangePanel")]
    public class MultiPlayWeaponChangePanel : PanelEx, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;

        [SerializeField]
        private MultiPlayWeaponChangeCell m_CellPrefab;

        [SerializeField]
        private DetailPanel m_DetailPanel;

        /// <summary>
        /// Flat entry list in which row r shows entries 2r and 2r+1; RebuildData clears and refills
        /// it on each Show.
        /// </summary>
        private readonly List<MultiPlayWeaponChangeCell.CellData> mData = new List<MultiPlayWeaponChangeCell.CellData>();

        /// <summary>
        /// Taken from LobbyModal in Start, so RenewButton_OnClick relies on Start having run.
        /// </summary>
        private MembersWeaponBuyPanel mRenewPanel;

        /// <summary>
        /// The entry whose selected flag is true; CellButton_OnClick keeps this reference and the
        /// flags in step.
        /// </summary>
        private MultiPlayWeaponChangeCell.CellData mSelectedData;
        private RoleData mRole;

        /// <summary>
        /// Lowercased role name, or empty when no role has been shown yet.
        /// </summary>
        public string role
        {
            get { return mRole == null ? string.Empty : mRole.Name.ToLower(); }
        }

        protected override void Awake()
        {
            base.Awake();

            // Makes this panel the scroller's data source, so the scroller calls GetNumberOfCells,
            // GetCellViewSize, GetCellView and InstantiateCellView on it.
            m_EnhancedScroller.Delegate = this;

            m_DetailPanel.equipButton.onClick.AddListener(EquipButton_OnClick);
            m_DetailPanel.buyButton.onClick.AddListener(BuyButton_OnClick);
            m_DetailPanel.renewButton.onClick.AddListener(RenewButton_OnClick);
        }

        protected override void Start()
        {
            mRenewPanel = LobbyModal.Instance.MembersWeaponBuyPanel;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_DetailPanel.equipButton.onClick.RemoveListener(EquipButton_OnClick);
            m_DetailPanel.buyButton.onClick.RemoveListener(BuyButton_OnClick);
            m_DetailPanel.renewButton.onClick.RemoveListener(RenewButton_OnClick);
        }

        public override void Show(params object[] args)
        {
            try
            {
                ClientData.Instance.Socket_EquipWeapon += Socket_EquipWeapon;
                ClientData.Instance.Socket_RenewWeapon += Socket_RenewWeapon;

                // args[0] must be a RoleData; the weapon type of its gun, looked up in the
                // backpack as a WeaponItem, chooses which backpack weapons are listed.
                var role = (RoleData)args[0];
                var weapon = ClientData.Instance.GetItemInBackpack(role.Gun) as WeaponItem;

                mRole = role;
                RebuildData(weapon.WeaponType);

                // Reached only when every step above succeeds; any exception is caught and the
                // canvas stays hidden.
                m_Canvas.enabled = true;
            }
            catch (System.Exception)
            {
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;

            m_DetailPanel.canvas.enabled = false;
            // 1 is the top of the ScrollRect, so the next Show starts at the first row.
            m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1;

            ClientData.Instance.Socket_EquipWeapon -= Socket_EquipWeapon;
            ClientData.Instance.Socket_RenewWeapon -= Socket_RenewWeapon;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rounds up: 5 entries give 5/2 + 5%2 = 2 + 1 = 3 rows, and 0 entries give 0 rows.
            return (mData.Count / 2) + (mData.Count % 2);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed height.
            return 288f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            MultiPlayWeaponChangeCell.CellData left = null;
            MultiPlayWeaponChangeCell.CellData right = null;

            // dataIndex is the row number; with 5 entries, row 2 gets left = mData[4] and right =
            // null, because index 5 is not below Count.
            left = mData[dataIndex * 2];
            right = (dataIndex * 2 + 1) < mData.Count ? mData[dataIndex * 2 + 1] : null;

            // The scroller returns a recycled or new view, and UpdateData overwrites whatever
            // entries it showed before.
            var cell = scroller.GetCellView(m_CellPrefab).GetComponent<MultiPlayWeaponChangeCell>();
            cell.UpdateData(left, right, mRole);

            return cell;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            var cell = Instantiate(m_CellPrefab).GetComponent<MultiPlayWeaponChangeCell>();
            // Subscribed only here, once per created view, so a recycled view keeps forwarding
            // clicks without subscribing again.
            cell.CellClicked += CellButton_OnClick;

            return cell;
        }

        private void RebuildData(int type)
        {
            mData.Clear();

            // Backpack weapons of this type are added first and mall items after them, so shop
            // entries follow owned ones in the grid.
            var weapons = ClientData.Instance.GetWeaponsInBackpackWithType(type);
            List<MallItemData> items;
            // Mall items come from the MallItems entry under key 3; a missing key leaves items
            // null, and only backpack weapons are listed.
            ClientData.Instance.MallItems.TryGetValue(3, out items);
            Data_Character data_role;

            // When the character's table row is found, a mall item is kept only if its Detail.物品類型
            // equals that row's 武器; when the row is not found, every mall item that has a Detail
            // is kept.
            Data.Character.rawData.TryGetValue(mRole.Id, out data_role);

            MultiPlayWeaponChangeCell.CellData data;

            for (int i = 0; i < weapons.Count; i++)
            {
                data = new MultiPlayWeaponChangeCell.CellData();
                data.id = weapons[i];
                data.selected = false;
                data.mall = null;

                mData.Add(data);
            }

            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Detail != null)
                    {
                        if (data_role != null)
                        {
                            if (string.Equals(items[i].Detail.物品類型, data_role.武器))
                            {
                                data = new MultiPlayWeaponChangeCell.CellData();
                                data.id = items[i].ItemId;
                                data.mall = items[i];
                                data.selected = false;
                                mData.Add(data);
                            }
                        }
                        else
                        {
                            data = new MultiPlayWeaponChangeCell.CellData();
                            data.id = items[i].ItemId;
                            data.mall = items[i];
                            data.selected = false;
                            mData.Add(data);
                        }
                    }
                }
            }

            // The first entry becomes the selection and fills the detail panel; with an empty list
            // the detail panel is not refreshed.
            if (mData.Count > 0)
            {
                mSelectedData = mData[0];
                mSelectedData.selected = true;

                m_DetailPanel.Refresh(mSelectedData, mRole.Name.ToLower());
            }

            // Must come after the list is rebuilt so that the scroller re-queries the row count
            // and the views against the new data.
            m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// Clicking the already selected entry does nothing. Otherwise the flags are swapped on the
        /// shared CellData objects and the visible rows are redrawn so that the highlight moves.
        /// </summary>
        private void CellButton_OnClick(MultiPlayWeaponChangeCell.CellData data)
        {
            if (data != mSelectedData)
            {
                if (data != null) { data.selected = true; }
                if (mSelectedData != null) { mSelectedData.selected = false; }
                mSelectedData = data;
                m_DetailPanel.Refresh(mSelectedData, mRole.Name.ToLower());
                m_EnhancedScroller.RefreshActiveCellViews();
            }
        }

        /// <summary>
        /// Reply to the equip request: on 1 the visible rows are redrawn so the equipped label
        /// moves. In every case the equip button is re-enabled and GlobalBack.OnBack is called.
        /// </summary>
        private void Socket_EquipWeapon(int ret)
        {
            if (ret == 1)
            {
                m_EnhancedScroller.RefreshActiveCellViews();
            }
            m_DetailPanel.equipButton.interactable = true;
            GlobalBack.OnBack();
        }

        private void Socket_RenewWeapon(bool result, string err)
        {
            if (result)
            {
                m_EnhancedScroller.RefreshActiveCellViews();
            }
        }

        private void EquipButton_OnClick()
        {
            if (mSelectedData == null) { return; }
            // Stays disabled until Socket_EquipWeapon answers, which blocks repeated requests.
            m_DetailPanel.equipButton.interactable = false;
            // The doubled braces are string.Format escapes, so the request reads equip_weapon
            // followed by a JSON object holding the lowercased role name and the entry id.
            var request = string.Format("equip_weapon {{\"role\":\"{0}\",\"id\":\"{1}\"}}", mRole.Name.ToLower(), mSelectedData.id);
            SocketRequestFactory.Create(SocketReqMode.Default, request).Send();
        }

        private void BuyButton_OnClick()
        {
            if (mSelectedData == null) { return; }
        }

        private void RenewButton_OnClick()
        {
            if (mSelectedData == null) { return; }
            var weaponData = ClientData.Instance.GetItemInBackpack(mSelectedData.id) as WeaponItem;

            // weaponData is null when the id is not a WeaponItem in the backpack, and it is passed
            // on as it is.
            mRenewPanel.Show(mSelectedData.id, weaponData);
        }

        /// <summary>
        /// Serializable set of inspector-wired widgets describing the selected entry; Refresh
        /// redraws all of them.
        /// </summary>
        [System.Serializable]
        private class DetailPanel
        {
            public Canvas canvas;
            public Image rankImage;
            public Text nameText;
            public Text damageText;
            public Text powerText;
            public Text descriptionText;
            public Text levelText;
            public Image[] starImages;
            public Button equipButton;
            public Button buyButton;
            public Button renewButton;
            public Text equipButtonTitle;
            public Text buyButtonTitle;
            public Text renewButtonTitle;
            public Sprite starOnSpsite;
            public Sprite starOffSprite;

            [SerializeField]
            private Color m_ExpiredBgColor = Color.red;

            [SerializeField]
            private Color m_NotExpiredBgColor = new Color(0, 0.47f, 0.78f);

            public Image m_RemainTimeBg;

            public Text m_RemainTime;

            /// <summary>
            /// Mall entries show table stats, the buy button only and one star. Backpack weapons
            /// show their own damage and level, and power as Value.firePower plus the table's 基礎火力
            /// (12 + 30 shows 42). Permanent weapons show equip unless this role already equips
            /// them. Expired timed weapons show renew only, with the expired color; live timed ones
            /// show equip unless already equipped. Missing data hides the whole canvas.
            /// </summary>
            public void Refresh(MultiPlayWeaponChangeCell.CellData data, string role)
            {
                equipButtonTitle.text = Localization.Get("lobby/道具拆分/介面訊息03");
                buyButtonTitle.text = Localization.Get("介面文字/購買");
                renewButtonTitle.text = Localization.Get("介面文字/續購");

                if (data.mall != null)
                {
                    if (data.mall.Detail != null)
                    {
                        canvas.enabled = true;
                        nameText.text = Localization.Get(string.Format("道具名稱/{0}", data.id));
                        damageText.text = data.mall.Detail.傷害力.ToString();
                        powerText.text = data.mall.Detail.基礎火力.ToString();
                        descriptionText.text = Localization.Get(string.Format("tip/{0}", data.id));
                        levelText.text = data.mall.Detail.起始等級.ToString();
                        equipButton.gameObject.SetActive(false);
                        buyButton.gameObject.SetActive(true);
                        renewButton.gameObject.SetActive(false);
                        m_RemainTimeBg.gameObject.SetActive(false);
                        rankImage.sprite = Lobby.GetWeaponRankSprite(data.mall.Detail.品級);
                        Lobby.SetStarSpritesByWeaponLevel(1, starImages);
                    }
                    else
                    {
                        canvas.enabled = false;
                    }
                }
                else
                {
                    Data_Item data_item;
                    var weaponData = ClientData.Instance.GetItemInBackpack(data.id) as WeaponItem;
                    if (weaponData != null && Data.Item.rawData.TryGetValue(weaponData.Id, out data_item) && data_item != null)
                    {
                        // role arrives already lowercased, and the equipped character's name is
                        // lowercased too before the case-sensitive compare.
                        var equipping = role.Equals(weaponData.EquipedCharacter.ToLower());

                        canvas.enabled = true;
                        nameText.text = Localization.Get(string.Format("道具名稱/{0}", weaponData.Id));
                        damageText.text = weaponData.Value.damage.ToString();
                        powerText.text = (weaponData.Value.firePower + data_item.基礎火力).ToString();
                        descriptionText.text = Localization.Get(string.Format("tip/{0}", weaponData.Id));
                        levelText.text = weaponData.Value.level.ToString();
                        buyButton.gameObject.SetActive(false);
                        rankImage.sprite = Lobby.GetWeaponRankSprite(data_item.品級);

                        Lobby.SetStarSpritesByWeaponLevel(weaponData.Value.level, starImages);

                        if (weaponData.LeftType == WeaponItem.LeftTimeType.Forever)
                        {
                            m_RemainTimeBg.gameObject.SetActive(false);
                            renewButton.gameObject.SetActive(false);
                            equipButton.gameObject.SetActive(!equipping);
                        }
                        else
                        {
                            m_RemainTimeBg.gameObject.SetActive(true);

                            if (weaponData.IsExpired() == true)
                            {
                                renewButton.gameObject.SetActive(true);
                                equipButton.gameObject.SetActive(false);
                                m_RemainTimeBg.color = m_ExpiredBgColor;
                                var time = weaponData.GetRemainTime();
                                // Above 86400 the time is shown in days, otherwise in hours, using
                                // the expired-state text keys.
                                if (time > 86400d)
                                {
                                    m_RemainTime.text = string.Format(Localization.Get("介面文字/武器保留"), TimeTool.GetDays(time));
                                }
                                else
                                {
                                    m_RemainTime.text = string.Format(Localization.Get("介面文字/武器保留小時"), TimeTool.GetHours(time));
                                }
                            }
                            else
                            {
                                equipButton.gameObject.SetActive(!equipping);
                                renewButton.gameObject.SetActive(false);
                                m_RemainTimeBg.color = m_NotExpiredBgColor;
                                var time = weaponData.GetRemainTime();
                                if (time > 86400d)
                                {
                                    m_RemainTime.text = string.Format(Localization.Get("介面文字/武器期限"), TimeTool.GetDays(time));
                                }
                                else
                                {
                                    m_RemainTime.text = string.Format(Localization.Get("介面文字/武器期限小時"), TimeTool.GetHours(time));
                                }
                            }
                        }
                    }
                    else
                    {
                        canvas.enabled = false;
                    }
                }
            }
        }
    }
}
