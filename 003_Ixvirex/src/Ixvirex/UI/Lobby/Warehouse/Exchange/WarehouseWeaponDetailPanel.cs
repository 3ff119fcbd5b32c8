/*
 * Shows one exchangeable weapon from the warehouse and lets the player trade materials for it.
 * UpdateData takes a WeaponCellData and fills the name, rank, description, firepower and parameter
 * comparison, then calls SetMaterialInfo to show how many required materials are owned.
 * SetMaterialInfo also stores the required item's data, which Open later uses to load the item
 * icon. When enough materials are owned, it also fills mExchangeInfo for the exchange modal. The
 * exchange button sends the player to the material store when materials are short and opens the
 * exchange modal otherwise.
 */
using Ixvirex.UI.Lobby.Parameter;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Warehouse.Exchange
{
    public class WarehouseWeaponDetailPanel : MonoBehaviour
    {
        [SerializeField] private Image m_RankImage;
        [SerializeField] private Text m_NameText;
        [SerializeField] private Text m_PowerText;
        [SerializeField] private Text m_PowerTitleText;
        [SerializeField] private Button m_ExchangeButton;
        [SerializeField] private Text m_ExchangeButtonText;
        [SerializeField] private ExchangeInfo m_ExchangeInfo;
        [SerializeField] private ExtraInfoPanel m_ExtraInfo;
        [SerializeField] private WeaponParamInfo m_WeaponParam;

        /// <summary>
        /// Payload for the exchange modal. SetMaterialInfo refreshes it only when enough materials
        /// are owned, so when materials are short it keeps older values, which ExchangeButton_Click
        /// does not pass on in that case.
        /// </summary>
        private Members.ExchageInfo mExchangeInfo = new Members.ExchageInfo();
        /// <summary>
        /// Set by the TryGet in SetMaterialInfo. Open and ShowRequireItemDetail use it only when it
        /// is non-null.
        /// </summary>
        private Data_Item mRequireItemData;
        private IconLoader mIconLoader;
        private WeaponCellData mNowCellData;

        private void Awake()
        {
            m_ExchangeButtonText.text = Localization.Get("軍械庫/介面訊息03");
            m_PowerTitleText.text = Localization.Get("lobby/共用武器/介面訊息02");

            mIconLoader = new IconLoader(m_ExchangeInfo.RequireItemImage, this, IconLoadPreAction.Default);

            m_ExchangeButton.onClick.AddListener(ExchangeButton_Click);
            m_ExchangeInfo.RequireItemButton.onClick.AddListener(ShowRequireItemDetail);

            // Replaces the serialized reference with the component on the object that
            // InstantiateTo returns, so every later call on m_WeaponParam reaches that instance.
            m_WeaponParam = m_WeaponParam.gameObject.InstantiateTo(gameObject).GetComponent<WeaponParamInfo>();
            m_WeaponParam.Init(m_ExtraInfo);
            // The show button toggles the lobby's weapon studio. It does nothing when no Lobby
            // instance exists.
            m_WeaponParam.AddShowBtnEvent(() =>
            {
                if (Ixvirex.Lobby.Instance != null)
                {
                    Ixvirex.Lobby.Instance.WeaponStudio.ToggleVisible();
                }
            });
        }

        private void OnDestroy()
        {
            m_ExchangeButton.onClick.RemoveAllListeners();
            m_ExchangeInfo.RequireItemButton.onClick.RemoveAllListeners();
        }

        public void UpdateData(WeaponCellData _cellData)
        {
            mNowCellData = _cellData;

            SetMaterialInfo();
            
            m_NameText.text = Localization.Get("道具名稱/" + mNowCellData.data.Id);

            // Level and stars are fixed at 1 here, not read from the cell data.
            m_ExtraInfo.LevelText.text = "Lv." + 1;
            m_ExtraInfo.DescriptionText.text = Localization.Get("tip/" + mNowCellData.data.Id);
            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mNowCellData.data.品級);
            Ixvirex.Lobby.SetStarSpritesByWeaponLevel(1, m_ExtraInfo.StarImages);

            if (Ixvirex.Lobby.Instance != null)
            {
                Ixvirex.Lobby.Instance.WeaponStudio.Show(mNowCellData.data.Id, WeaponDemoPos.Store);
            }

            // The role comes from the weapon type. Both the firepower and the comparison against
            // that role's equipped gun depend on it.
            string role = RoleData.GetRoleNameByWeaponType(mNowCellData.data.物品類型);

            UpdateFirePower(role);
            m_WeaponParam.UpdateData(WeaponItem.GetCachedWeaponItem(mNowCellData.data.Id), global::ClientData.Instance.GetRoleEquipedGun(role));
        }

        /// <summary>
        /// Falls back to the weapon's base firepower when the role is missing or its entry is null.
        /// Otherwise it asks the role for its firepower with this weapon.
        /// </summary>
        private void UpdateFirePower(string _role)
        {
            RoleData roleData = null;
            global::ClientData.Instance.Roles.TryGetValue(_role, out roleData);

            if (roleData == null)
            {
                m_PowerText.text = mNowCellData.data.基礎火力.ToString();
            }
            else
            {
                int firePower = roleData.GetRoleFirePowerWithGun(WeaponItem.GetCachedWeaponItem(mNowCellData.data.Id));
                m_PowerText.text = firePower.ToString();
            }
        }

        private void SetMaterialInfo()
        {
            // The material id from the weapon row is looked up in the item table. When it is not
            // found, the material widgets and the exchange button are hidden.
            if (Data.Item.TryGet(mNowCellData.data.兌換道具編號, out mRequireItemData))
            {
                m_ExchangeInfo.RequireItemImage.enabled = true;
                m_ExchangeInfo.RequireItemButton.interactable = true;

                string materialName = Localization.Get("道具名稱/" + mNowCellData.data.兌換道具編號);
                m_ExchangeInfo.RequireItemName.text = materialName;

                // Owning 3 of 5 shows a red "3/5". Owning 5 or more shows plain text such as "6/5"
                // and fills mExchangeInfo.
                if (mNowCellData.exchange_parts_owns < mNowCellData.data.所需數量)
                {
                    m_ExchangeInfo.RequireCountText.text = string.Format("<color=red>{0}</color>/{1}",
                        mNowCellData.exchange_parts_owns, mNowCellData.data.所需數量);
                }
                else
                {
                    m_ExchangeInfo.RequireCountText.text = string.Format("{0}/{1}",
                        mNowCellData.exchange_parts_owns, mNowCellData.data.所需數量);

                    mExchangeInfo.ItemIconPath = string.Format("pic/item/{0}", mNowCellData.data.ICON圖號);
                    mExchangeInfo.MaterialName = Localization.Get("道具名稱/" + mNowCellData.data.兌換道具編號);
                    mExchangeInfo.ExchangeItemName = Localization.Get("道具名稱/" + mNowCellData.data.Id);
                    mExchangeInfo.RequireCount = mNowCellData.data.所需數量;
                    mExchangeInfo.ItemID = mNowCellData.data.Id;
                }

                m_ExchangeButton.gameObject.SetActive(true);
                m_ExchangeInfo.ProgressBarSlider.gameObject.SetActive(true);
                // maxValue is set before value, because a Slider clamps value to its range and the
                // count must be measured against the required amount.
                m_ExchangeInfo.ProgressBarSlider.maxValue = mNowCellData.data.所需數量;
                m_ExchangeInfo.ProgressBarSlider.value = mNowCellData.exchange_parts_owns;
            }
            else
            {
                m_ExchangeInfo.RequireItemImage.enabled = false;
                m_ExchangeInfo.RequireItemButton.interactable = false;
                m_ExchangeInfo.RequireItemName.text = string.Empty;
                m_ExchangeInfo.RequireItemImage.texture = null;

                // When there is no item row, the raw material id is kept as MaterialName.
                mExchangeInfo.MaterialName = mNowCellData.data.兌換道具編號;

                m_ExchangeInfo.ProgressBarSlider.gameObject.SetActive(false);
                m_ExchangeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The material icon is requested only here, so UpdateData must run first for the icon to
        /// match the current weapon.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);

            m_WeaponParam.Show();

            if (mRequireItemData != null)
            {
                var imagePath = string.Format("pic/item/{0}", mRequireItemData.ICON圖號);
                mIconLoader.Load(imagePath, string.Empty);
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);

            m_WeaponParam.Hide();
        }

        /// <summary>
        /// Uses the same owned-versus-required check as SetMaterialInfo. When materials are short,
        /// it opens the store mall page on the weapon materials category with this material id;
        /// when there are enough, it opens the exchange modal with mExchangeInfo.
        /// </summary>
        private void ExchangeButton_Click()
        {
            if (mNowCellData == null)
            {
                return;
            }

            if (mNowCellData.exchange_parts_owns < mNowCellData.data.所需數量)
            {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.WeaponMats, mNowCellData.data.兌換道具編號);
            }
            else if (LobbyModal.Instance != null)
            {
                LobbyModal.Instance.ExchangeWeaponModal.Show(ExchangeModalType.exchage, mExchangeInfo);
            }
        }

        private void ShowRequireItemDetail()
        {
            if (LobbyModal.Instance != null && mRequireItemData != null)
            {
                LobbyModal.Instance.ItemDetailDialog.Show(mRequireItemData.Id);
            }
        }

        /// <summary>
        /// Groups the material widgets for the inspector.
        /// </summary>
        [System.Serializable]
        private class ExchangeInfo
        {
            public RawImage RequireItemImage;
            public Button RequireItemButton;
            public Text RequireItemName;
            public Text RequireCountText;
            public Slider ProgressBarSlider;
        }

        [System.Serializable]
        private class ExtraInfoPanel : ExtraInfoBase
        {
            public Text LevelText;
            public Text DescriptionText;
            public Image[] StarImages;
        }
    }
}
