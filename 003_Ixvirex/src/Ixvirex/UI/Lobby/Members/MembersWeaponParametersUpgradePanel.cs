/*
 * Lists the upgradable parameters of one backpack weapon, two per scroller row. For the selected
 * parameter it shows the current and next value, the level, the gold cost and the required
 * fragment item, and it leads to the confirm, purchase and store flows. Show takes a backpack id
 * and a RoleData and records where Back returns. RebuildData then reads the weapon, looks up its
 * Material entry, builds one CellData per parameter option and picks a selection, after which
 * RefreshDetail draws the detail area and button states. Row clicks arrive through the
 * subscription made in InstantiateCellView and change the selection. Server upgrade and purchase
 * events rebuild the list while keeping the selection, but only while the canvas is enabled.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    [AddComponentMenu("GunsRush/UI/Lobby/Members/MembersWeaponParametersUpgradePanel")]
    public class MembersWeaponParametersUpgradePanel : PanelEx, IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Only the first entry is filled and shown by this panel, although Awake gives every entry
        /// a click listener. Its id is set by SetFullMaterialInfo or SetSimpleMaterialInfo before a
        /// click can open the item detail.
        /// </summary>
        [Serializable]
        private class MaterialCell
        {
            public string id = string.Empty;
            public Image bg;
            public RawImage icon;
            public Image mask;
            public ButtonEx button;
            public Text text;

            public void Cell_OnClick()
            {
                LobbyModal.Instance.ItemDetailDialog.Show(id);
            }
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private EnhancedScroller m_EnhancedScroller;
        [SerializeField]
        private EnhancedScrollerCellView m_CellPrefab;
        [SerializeField]
        private Canvas m_DetailCanvas;
        [SerializeField]
        private Image m_RankImage;
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private Text m_PowerValue;
        [SerializeField]
        private Text m_PowerText;
        [SerializeField]
        private LobbyButton m_UpgradeMaxButton;
        [SerializeField]
        private LobbyButton m_UpgradeButton;
        [SerializeField]
        private LobbyButton m_DirectBuyButton;
        [SerializeField]
        private LobbyButton m_ChestBuyButton;
        [SerializeField]
        private Image m_LockImage;
        [SerializeField]
        private Text m_UpgradeConsumeTitleText;
        [SerializeField]
        private Text m_UpgradeConsumeText;
        [SerializeField]
        private Text m_ParameterTitleText;
        [SerializeField]
        private Text m_ParameterValueText;
        [SerializeField]
        private Text m_LevelTitleText;
        [SerializeField]
        private Text m_LevelValueText;
        [SerializeField]
        private Text m_UpgradeTipText;
        [SerializeField]
        private MaterialCell[] m_MaterialCells;

        private Data_Material mMaterial;
        private WeaponItem mWeaponItem;
        private RoleData mRole;
        /// <summary>
        /// Points at an entry of mData. Its selected flag is what the rows draw as selected.
        /// </summary>
        private CellData mSelectedData;
        private IconLoader mMaterialIconLoader;
        /// <summary>
        /// Filled by RefreshDetail's lookup of the selected parameter's material item. It is read
        /// by SetFullMaterialInfo and by the direct-buy button.
        /// </summary>
        private Data_Item mRequireItemData;
        private readonly List<CellData> mData = new List<CellData>();
        private String mBackpackId = String.Empty;
        private String mUnitText = String.Empty;
        private LobbyPage mBackPage;
        /// <summary>
        /// Set to false when the panel is opened from GameWeaponSelect, which keeps the chest-buy
        /// button hidden.
        /// </summary>
        private bool mGuideOut = true;

        /// <summary>
        /// One entry per parameter option of the weapon's Material data. A null requirement means
        /// there is no next level, and the detail view then shows MAX.
        /// </summary>
        public class CellData
        {
            public String ParamName;
            public Data_Material.LevelRequirement requirement;
            public String MaterialID;
            public Int32 owned;
            public Int32 WeaponType;

            public float value;
            public float next_value;
            public Int32 level;
            public bool CanUpgrade;
            public bool selected;
        }

        /// <summary>
        /// Wires the buttons, localized texts and server events. Each server subscription here is
        /// undone in OnDestroy.
        /// </summary>
        protected override void Awake()
        {
            m_EnhancedScroller.Delegate = this;
            m_UpgradeButton.Button.onClick.AddListener(ParameterUpgradeButton_OnClick);
            m_UpgradeMaxButton.Button.onClick.AddListener(ParameterUpgradeMaxButton_OnClick);
            m_DirectBuyButton.Button.onClick.AddListener(DirectBuyButton_OnClick);
            m_ChestBuyButton.Button.onClick.AddListener(ChestBuyButton_OnClick);

            m_UpgradeButton.ButtonText.text = Localization.Get("調整武器/介面訊息28");
            m_UpgradeMaxButton.ButtonText.text = Localization.Get("調整武器/介面訊息27");
            m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
            m_ChestBuyButton.ButtonText.text = Localization.Get("介面文字/寶箱抽碎片", "寶箱抽碎片");

            for (int i = 0; i < m_MaterialCells.Length; i++)
            {
                m_MaterialCells[i].button.onClick.AddListener(m_MaterialCells[i].Cell_OnClick);
            }
            // The material icon loader targets only the first material cell, so m_MaterialCells
            // must have at least one entry.
            mMaterialIconLoader = new IconLoader(m_MaterialCells[0].icon, this, IconLoadPreAction.Default);

            mUnitText = Localization.Get("調整武器/介面訊息36");
            m_UpgradeTipText.text = Localization.Get("調整武器/介面訊息37");
            m_LevelTitleText.text = Localization.Get("介面文字/等級") + "：";
            m_UpgradeConsumeTitleText.text = Localization.Get("調整武器/介面訊息22");
            m_PowerText.text = Localization.Get("lobby/共用武器/介面訊息02");

            global::ClientData.Instance.Socket_Upgrade += Socket_Upgrade;
            global::ClientData.Instance.Socket_BuyGrocery += Socket_BuyGrocery;
        }

        protected override void Start()
        {
            base.Start();
            // Scrolling stays off until Show enables it, and Hide turns it off again.
            m_EnhancedScroller.ScrollRect.enabled = false;
        }

        protected override void OnDestroy()
        {
            m_UpgradeButton.Button.onClick.RemoveAllListeners();
            m_UpgradeMaxButton.Button.onClick.RemoveAllListeners();
            m_DirectBuyButton.Button.onClick.RemoveAllListeners();
            m_ChestBuyButton.Button.onClick.RemoveAllListeners();
            for (int i = 0; i < m_MaterialCells.Length; i++)
            {
                m_MaterialCells[i].button.onClick.RemoveAllListeners();
            }
            global::ClientData.Instance.Socket_Upgrade -= Socket_Upgrade;
            global::ClientData.Instance.Socket_BuyGrocery -= Socket_BuyGrocery;
        }

        private void Socket_BuyGrocery()
        {
            // This event also arrives while the panel is hidden. The canvas check limits the
            // rebuild and the hint to a shown panel.
            if (!m_Canvas.enabled) return;
            RebuildData(true);

            String title = Localization.Get("商店/購買成功");
            String content = Localization.Get("商店/購買成功提示");
            HintPanel.Show(title, content,
                HintPanel.ButtonType.確認, 40);
        }

        private void Socket_Upgrade(int ret, string error)
        {
            if (!m_Canvas.enabled) return;

            // Only ret 1 is acted on; any other result leaves the view as it was.
            if (ret == 1)
            {
                // The role's gun data is updated before RebuildData, so the fire power shown there
                // is computed from the new data.
                mRole.UpdateEquipedGunData();
                RebuildData(true);
                Ixvirex.Lobby.Instance.WeaponStudio.PlayEffect("upgrade_light");
            }
        }

        /// <summary>
        /// The dialog receives the backpack id, the selected CellData and a flag. The flag is false
        /// here and true from the max button.
        /// </summary>
        private void ParameterUpgradeButton_OnClick()
        {
            if (mSelectedData == null) return;

            object[] args = new object[]
            {
                mBackpackId,
                mSelectedData,
                false
            };

            LobbyModal.Instance.ParameterConfirmDialog.Show(args);
        }

        private void ParameterUpgradeMaxButton_OnClick()
        {
            if (mSelectedData == null) return;

            object[] args = new object[]
            {
                mBackpackId,
                mSelectedData,
                true
            };

            LobbyModal.Instance.ParameterConfirmDialog.Show(args);
        }

        private void DirectBuyButton_OnClick()
        {
            if (mSelectedData == null) return;
            // Computes the fragment shortfall; with Count 10 and owned 3, the purchase asks for 7.
            // This button is shown only by SetFullMaterialInfo when owned is below Count, so the
            // count is positive there.
            Int32 count = mSelectedData.requirement.Count - mSelectedData.owned;
            LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.Fragments, mRequireItemData, count);
        }

        private void ChestBuyButton_OnClick()
        {
            // Opens the chest store, then replaces that page's back action so going back reopens
            // this panel with the same backpack id and role.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Chests);
            Action action = () => Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersWeaponParameterUpgrade, mBackpackId, mRole);
            Ixvirex.Lobby.Instance.ReplacePageBackAction(LobbyPage.StoreMallItem, action);
        }

        /// <summary>
        /// Expects args[0] to be the backpack id string and args[1] a RoleData. Any exception, such
        /// as a failed cast, is logged rather than thrown.
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                m_Canvas.enabled = true;
                m_CanvasGroup.alpha = 1.0f;
                m_CanvasGroup.blocksRaycasts = true;
                m_EnhancedScroller.ScrollRect.enabled = true;
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;

                mBackpackId = (String)args[0];
                mRole = (RoleData)args[1];
                // Only GameWeaponSelect is remembered as the back target; every other origin
                // returns to MembersWeaponSelect.
                switch (Ixvirex.Lobby.Instance.previousPage)
                {
                    case LobbyPage.GameWeaponSelect:
                        mBackPage = Ixvirex.Lobby.Instance.previousPage;
                        mGuideOut = false;
                        break;
                    default:
                        mBackPage = LobbyPage.MembersWeaponSelect;
                        mGuideOut = true;
                        break;
                }
                // Paired with RemoveListener in Hide, so Back is active only while the panel is
                // shown.
                GlobalBack.AddListener(Back);
                RebuildData();
            }
            catch (Exception ex)
            {
                global::DebugHelper.LogException(ex);
            }
        }

        private void Back()
        {
            if (Ixvirex.Lobby.Instance == null) return;

            switch (mBackPage)
            {
                case LobbyPage.GameWeaponSelect:
                    // The GameWeaponSelect return passes one more true argument than the other
                    // pages get.
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.GameWeaponSelect, mRole, true, true);
                    break;
                default:
                    Ixvirex.Lobby.Instance.SwitchPage(mBackPage, mRole, true);
                    break;
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.alpha = 0.0f;
            m_CanvasGroup.blocksRaycasts = false;
            m_EnhancedScroller.ScrollRect.enabled = false;
            // Also hides the weapon model that RebuildData put into the studio.
            if (Ixvirex.Lobby.Instance != null) Ixvirex.Lobby.Instance.WeaponStudio.Hide();
            GlobalBack.RemoveListener(Back);
        }

        /// <summary>
        /// When keep_select is true, the previous selection is found again by ParamName in the
        /// rebuilt list; otherwise the first entry is selected. If the backpack item is missing or
        /// is not a WeaponItem, the method returns and leaves the display unchanged.
        /// </summary>
        private void RebuildData(bool keep_select = false)
        {
            mWeaponItem = global::ClientData.Instance.GetItemInBackpack(mBackpackId) as WeaponItem;
            if (mWeaponItem == null) return;

            // Material data is keyed by the weapon type as a string. Without an entry, the detail
            // fields are blanked, the list is emptied and the material cell is hidden.
            if (!Data.Material.TryGet(mWeaponItem.WeaponType.ToString(), out mMaterial))
            {
                global::DebugHelper.LogWarningFormat("在Material表中找不到武器類型 {0}", mWeaponItem.WeaponType);
                mSelectedData = null;
                m_RankImage.enabled = false;
                m_NameText.text = string.Empty;
                m_PowerValue.text = string.Empty;
                m_LockImage.enabled = false;
                m_ParameterValueText.text = string.Empty;
                m_LevelValueText.text = string.Empty;
                m_UpgradeConsumeText.text = string.Empty;
                mData.Clear();
                m_EnhancedScroller.ReloadData();
                m_MaterialCells[0].button.gameObject.SetActive(false);
                return;
            }

            mData.Clear();
            for (Int32 i = 0; i < mMaterial.Parameter.ParamOptions.Length; i++)
            {
                mData.Add(CreateCellData(mMaterial.Parameter.ParamOptions[i]));
            }

            // CreateCellData makes new objects, so the old selection is matched by name. If no
            // entry matches, mSelectedData keeps the previous object.
            if (keep_select && mSelectedData != null)
            {
                for (Int32 i = 0; i < mData.Count; i++)
                {
                    if (String.Equals(mData[i].ParamName, mSelectedData.ParamName))
                    {
                        mSelectedData = mData[i];
                        mSelectedData.selected = true;
                        break;
                    }
                }
            }
            else
            {
                mSelectedData = null;
                if (mData.Count > 0)
                {
                    mSelectedData = mData[0];
                    mSelectedData.selected = true;
                }
            }

            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mWeaponItem.Detail.品級);
            m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", mWeaponItem.Id));
            // Uses mRole, so Show must already have set it.
            m_PowerValue.text = mRole.GetRoleFirePowerWithGun(mWeaponItem).ToString();
            m_LockImage.enabled = mWeaponItem.Value.locked == 1;

            Ixvirex.Lobby.Instance.WeaponStudio.Show(mWeaponItem.Id, WeaponDemoPos.Warehouse);

            RefreshDetail();
            // Makes the scroller query GetNumberOfCells and GetCellView again over the new mData.
            m_EnhancedScroller.ReloadData();
        }

        /// <summary>
        /// A null selection, as with an empty parameter list, hides the whole detail canvas.
        /// </summary>
        private void RefreshDetail()
        {
            if (mSelectedData == null)
            {
                m_DetailCanvas.enabled = false;
                return;
            }

            m_DetailCanvas.enabled = true;
            SetParameterTitleText();
            SetParamUpgradeInfo();

            // If the material item is not found, the icon and background keep their previous
            // images.
            if (Data.Item.TryGet(mSelectedData.MaterialID, out mRequireItemData))
            {
                string icon_path = string.Format("pic/item/{0}", mRequireItemData.ICON圖號);
                mMaterialIconLoader.Load(icon_path, string.Empty);
                m_MaterialCells[0].bg.sprite = Ixvirex.Lobby.GetBGRankSprite(mRequireItemData.品階類別);
            }

            // A non-null requirement means a next level exists, so the gold cost, the fragment
            // count and the upgrade checks apply.
            if (mSelectedData.requirement != null)
            {
                m_UpgradeConsumeTitleText.gameObject.SetActive(true);
                m_UpgradeConsumeText.text = mSelectedData.requirement.Gold.ToString();
                SetFullMaterialInfo();
                CheckUpgradable();
            }
            else
            {
                // At max level the upgrade buttons stay visible but cannot be pressed, and both
                // buy buttons are hidden.
                m_UpgradeMaxButton.ButtonRoot.SetActive(true);
                m_UpgradeButton.ButtonRoot.SetActive(true);
                m_DirectBuyButton.ButtonRoot.SetActive(false);
                m_ChestBuyButton.ButtonRoot.SetActive(false);
                m_UpgradeMaxButton.Button.interactable = false;
                m_UpgradeButton.Button.interactable = false;
                m_UpgradeTipText.enabled = false;
                m_UpgradeConsumeTitleText.gameObject.SetActive(false);
                SetSimpleMaterialInfo();
            }
        }

        private void SetParameterTitleText()
        {
            if (mSelectedData == null)
            {
                m_ParameterTitleText.text = string.Empty;
                return;
            }

            m_ParameterTitleText.text = string.Format("{0}：",
                WeaponItem.GetWeaponParameterText(mSelectedData.WeaponType, mSelectedData.ParamName));
        }

        /// <summary>
        /// A null requirement shows the current value and level with a MAX suffix; otherwise each
        /// shows current &gt;&gt; next.
        /// </summary>
        private void SetParamUpgradeInfo()
        {
            if (mSelectedData == null)
            {
                m_ParameterValueText.text = string.Empty;
                m_LevelValueText.text = string.Empty;
                return;
            }

            // 是否滿等
            if (mSelectedData.requirement == null)
            {
                String value = string.Empty;
                switch (mSelectedData.ParamName)
                {
                    // "暴擊" uses the P2 percent format, so 0.125 becomes 12.50 with a percent sign.
                    // "武器星等" uses the default format, and every other parameter uses one decimal.
                    case "暴擊":
                        value = mSelectedData.value.ToString("P2"); // 1值當前數值
                        break;
                    case "武器星等":
                        value = mSelectedData.value.ToString();
                        break;
                    case "射速":
                    case "裝填時間":
                        value = mSelectedData.value.ToString("F1"); // 1值當前數值
                        break;
                    default:
                        value = mSelectedData.value.ToString("F1"); // 1值當前數值
                        break;
                }
                m_ParameterValueText.text = string.Format("{0} <color=#64FF00> {1}</color>",
                    value, "(MAX)");
                m_LevelValueText.text = string.Format("{0} <color=#64FF00> {1}</color>",
                    mSelectedData.level.ToString(), "(MAX)");
            }
            else
            {
                String value1 = string.Empty;
                String value2 = string.Empty;
                switch (mSelectedData.ParamName)
                {
                    case "暴擊":
                        value1 = mSelectedData.value.ToString("P2"); // 1值當前數值
                        value2 = mSelectedData.next_value.ToString("P2"); // 2值強化後數值
                        m_ParameterValueText.text = string.Format("{0} <color=#64FF00>>> {1}</color>",
                            value1, value2);
                        break;
                    case "武器星等":
                        value1 = mSelectedData.value.ToString();
                        value2 = mSelectedData.next_value.ToString();
                        m_ParameterValueText.text = string.Format("{0} <color=#64FF00>>> {1}</color>",
                            value1, value2);
                        break;
                    case "射速":
                    case "裝填時間":
                        value1 = mSelectedData.value.ToString("F1"); // 1值當前數值
                        value2 = mSelectedData.next_value.ToString("F1"); // 2值強化後數值
                        // Only "射速" and "裝填時間" append mUnitText after the next value.
                        m_ParameterValueText.text = string.Format("{0} <color=#64FF00>>> {1} {2}</color>", value1, value2, mUnitText);
                        break;
                    default:
                        value1 = mSelectedData.value.ToString("F1"); // 1值當前數值
                        value2 = mSelectedData.next_value.ToString("F1"); // 2值強化後數值
                        m_ParameterValueText.text = string.Format("{0} <color=#64FF00>>> {1}</color>",
                            value1, value2);
                        break;
                }

                // The next level is always the current level plus one, so level 3 reads 3 >> 4.
                String level1 = mSelectedData.level.ToString();
                String level2 = (mSelectedData.level + 1).ToString();
                m_LevelValueText.text = string.Format("{0} <color=#64FF00>>> {1}</color>",
                    level1, level2);
            }
        }

        /// <summary>
        /// Called only when requirement is non-null. The count text reads owned/Count, for example
        /// 3/10.
        /// </summary>
        private void SetFullMaterialInfo()
        {
            if (string.IsNullOrEmpty(mSelectedData.MaterialID) || mRequireItemData == null)
            {
                m_MaterialCells[0].button.gameObject.SetActive(false);
                return;
            }

            m_MaterialCells[0].button.gameObject.SetActive(true);
            m_MaterialCells[0].id = mSelectedData.MaterialID;
            m_MaterialCells[0].text.text = string.Format("{0}/{1}", mSelectedData.owned, mSelectedData.requirement.Count);
            // When fragments are short, the upgrade buttons are hidden. Direct buy appears if the
            // item allows buying, and chest buy appears if mGuideOut is true; the icon is greyed
            // and the count turns red.
            if (mSelectedData.owned < mSelectedData.requirement.Count) // 碎片不足
            {
                m_UpgradeMaxButton.ButtonRoot.SetActive(false);
                m_UpgradeButton.ButtonRoot.SetActive(false);

                m_DirectBuyButton.ButtonRoot.SetActive(mRequireItemData.IsBuyAvailable());
                m_ChestBuyButton.ButtonRoot.SetActive(mGuideOut);
                m_MaterialCells[0].mask.enabled = true;
                m_MaterialCells[0].icon.color = Color.gray;
                m_MaterialCells[0].text.color = Color.red;
            }
            else
            {
                m_UpgradeMaxButton.ButtonRoot.SetActive(true);
                m_UpgradeButton.ButtonRoot.SetActive(true);
                m_DirectBuyButton.ButtonRoot.SetActive(false);
                m_ChestBuyButton.ButtonRoot.SetActive(false);
                m_MaterialCells[0].mask.enabled = false;
                m_MaterialCells[0].icon.color = Color.white;
                m_MaterialCells[0].text.color = Ixvirex.Lobby.GREEN_COLOR;
            }
        }

        /// <summary>
        /// The max-level variant shows the material icon with no count and no shortage styling.
        /// </summary>
        private void SetSimpleMaterialInfo()
        {
            if (string.IsNullOrEmpty(mSelectedData.MaterialID))
            {
                m_MaterialCells[0].button.gameObject.SetActive(false);
                return;
            }

            m_MaterialCells[0].button.gameObject.SetActive(true);
            m_MaterialCells[0].id = mSelectedData.MaterialID;
            m_MaterialCells[0].text.text = string.Empty;
            m_MaterialCells[0].mask.enabled = false;
            m_MaterialCells[0].icon.color = Color.white;
            m_MaterialCells[0].text.color = Ixvirex.Lobby.GREEN_COLOR;
        }

        /// <summary>
        /// Both upgrade buttons become pressable only if four checks all pass: enough fragments,
        /// enough gold, level room and CanUpgrade. Only the gold check also colours the cost text.
        /// </summary>
        private void CheckUpgradable()
        {
            bool upgradable = true;

            // 碎片足夠
            bool physical_upgradable = mSelectedData.owned >= mSelectedData.requirement.Count;
            upgradable &= physical_upgradable;

            // 金幣足夠
            bool gold_upgradable = global::ClientData.Instance.UserData.Gold >= mSelectedData.requirement.Gold;
            m_UpgradeConsumeText.color = gold_upgradable ? Color.white : Color.red;
            upgradable &= gold_upgradable;

            // 是否有足夠的等級
            bool enough_level = true;
            if (mSelectedData.ParamName == "武器星等")
            {
                enough_level = true;
                m_UpgradeTipText.enabled = false;
            }
            else
            {
                // For any parameter other than "武器星等", its level must stay below the weapon's own
                // level. Parameter level 5 on a level-5 weapon blocks the upgrade and shows the
                // tip.
                enough_level = mSelectedData.level < mWeaponItem.Value.level;
                m_UpgradeTipText.enabled = !enough_level;
            }
            upgradable &= enough_level;

            // customization availability
            upgradable &= mSelectedData.CanUpgrade;

            // button interactable
            m_UpgradeButton.Button.interactable = upgradable;
            m_UpgradeMaxButton.Button.interactable = upgradable;
        }

        /// <summary>
        /// Clicking the already selected entry does nothing. Otherwise the selected flags are
        /// swapped and the active rows are only refreshed, not reloaded.
        /// </summary>
        private void CellButton_Clicked(CellData data)
        {
            if (data == mSelectedData) return;

            if (data != null) data.selected = true;
            if (mSelectedData != null) mSelectedData.selected = false;
            mSelectedData = data;

            RefreshDetail();
            m_EnhancedScroller.RefreshActiveCellViews();
        }

        private CellData CreateCellData(Data_Material.ParamOption paramOption)
        {
            CellData data = new CellData();

            data.ParamName = paramOption.Option;
            data.requirement = mWeaponItem.GetParameterRequirement(paramOption.Option);
            data.MaterialID = mWeaponItem.Detail.兌換道具編號;
            data.WeaponType = mWeaponItem.WeaponType;
            // This is the backpack count of the weapon's 兌換道具編號 item, so every parameter of the
            // same weapon gets the same owned value.
            data.owned = global::ClientData.Instance.GetItemCountInBackpack(mWeaponItem.Detail.兌換道具編號);
            data.value = mWeaponItem.GetParameterValue(paramOption.Option, 0); // 0為原始數值
            data.next_value = mWeaponItem.GetParameterValue(paramOption.Option, 1); // 1為強化後數值
            data.level = mWeaponItem.GetParameterLevel(paramOption.Option);
            // With 3 configured levels, level 3 gives true and level 4 gives false.
            data.CanUpgrade = data.level <= paramOption.Levels.Length;
            data.selected = false;
            return data;
        }

        public Int32 GetNumberOfCells(EnhancedScroller scroller)
        {
            // Rows needed for two entries per row, rounded up; 5 entries give 2 + 1 = 3 rows.
            return (mData.Count / 2 + mData.Count % 2);
        }

        /// <summary>
        /// Every row uses the same fixed height, whatever the index.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, Int32 dataIndex)
        {
            // the value from enhanced scroller is height
            return 288.0f;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, Int32 dataIndex, Int32 cellIndex)
        {
            MembersWeaponParametersCell cellView = scroller.GetCellView(m_CellPrefab) as MembersWeaponParametersCell;

            // Row r shows entries 2r and 2r+1. With 5 entries, row 2 shows mData[4] on the left
            // and null on the right.
            dataIndex *= 2;
            var left = mData[dataIndex];

            dataIndex++;
            var right = (dataIndex < mData.Count) ? mData[dataIndex] : null;

            // Safe to repeat on recycled views because each half creates its loader only once.
            cellView.SetCellIconLoader(this);
            cellView.UpdateData(left, right);

            return cellView;
        }

        public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
        {
            MembersWeaponParametersCell view = UnityEngine.Object.Instantiate(prefab).GetComponent<MembersWeaponParametersCell>();
            // Subscribed once per instantiated view. Recycled views keep this handler, so
            // GetCellView does not subscribe again.
            view.CellClicked += CellButton_Clicked;
            return view;
        }
    }
}
