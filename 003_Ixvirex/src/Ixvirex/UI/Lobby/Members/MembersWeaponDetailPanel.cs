/*
 * Shows one weapon's details for a chosen role on the lobby members screen and routes its action
 * buttons. Show receives the weapon cell and the role, then looks up the backpack item and the
 * usable vouchers. RefreshDetail then picks the owned or not-owned layout from the cell's state,
 * fills the material progress block through SetMaterialInfo, and asks the lobby weapon studio to
 * show the model. Clicks send socket commands (lock, sell, equip), switch lobby pages, or open
 * modals, and they read the fields that the last Show filled, so Show must run before any button
 * is used. Awake wires every listener and OnDestroy removes them.
 */
using static ClientData;
using Ixvirex.UI.Lobby.Parameter;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Members
{
    public class MembersWeaponDetailPanel : PanelEx
    {
        /// <summary>
        /// Scene references for the material block: an icon, a button that opens the item detail
        /// dialog, the count text, and a progress slider whose fill is recolored by state.
        /// </summary>
        [Serializable]
        class ExchangeInfo
        {
            public GameObject Root;
            public RawImage RequireItemImage;
            public Button RequireItemButton;
            public Text RequireItemName;
            public Text RequireCountText;
            public Image ProgressFillImage;
            public Slider ProgressBarSlider;
        }

        /// <summary>
        /// Extra info section handed to the weapon parameter view in Awake; ShowOwnedDetail and
        /// ShowNotOwnedDetail fill its level, description and star images.
        /// </summary>
        [Serializable]
        class ExtraInfoPanel : ExtraInfoBase
        {
            public Text DescriptionText;
            public Text LevelText;
            public Image[] StarImages;
        }

        [SerializeField] Image m_RankImage;
        [SerializeField] Image m_LockImage;
        [SerializeField] Text m_NameText;
        [SerializeField] Text m_PowerTitleText;
        [SerializeField] Text m_PowerText;

        [SerializeField] LobbyButton m_EquipButton;
        [SerializeField] LobbyButton m_LockButton;
        [SerializeField] LobbyButton m_SellButton;
        [SerializeField] MemberButton m_UpgradeButton;
        [SerializeField] LobbyButton m_ExchangeButton;
        [SerializeField] LobbyButton m_DirectBuyButton;
        [SerializeField] LobbyButton m_ChestBuyButton;
        [SerializeField] LobbyButton m_VoucherButton;

        [SerializeField] ExchangeInfo m_ExchangeInfo;
        [SerializeField] ExtraInfoPanel m_ExtraInfo;
        [SerializeField] Image m_RemainTimeBg;
        [SerializeField] Text m_RemainTime;
        [SerializeField] WeaponParamInfo m_WeaponParam;
        
        /// <summary>
        /// Background tint of the remaining-time label: the first is used for an expired timed
        /// weapon, the second while time remains.
        /// </summary>
        [SerializeField] UnityEngine.Color m_ExpiredBgColor = UnityEngine.Color.red;
        [SerializeField] UnityEngine.Color m_NotExpiredBgColor = new UnityEngine.Color(0f, 0.47f, 0.78f);

        private string mLockText = string.Empty;
        private string mUnLockText = string.Empty;

        /// <summary>
        /// Payload for the exchange modal; SetMaterialInfo fills it only when a material item
        /// exists and the state is not NotOwned, so ExchangeButton_OnClick sends whatever the
        /// latest such refresh left in it.
        /// </summary>
        private ExchageInfo mExchangeInfo = new ExchageInfo();

        /// <summary>
        /// Set by Show: the selected cell and the role it is viewed for; every click handler reads
        /// them.
        /// </summary>
        private WeaponCellData mWeaponCell;
        public WeaponCellData WeaponData { get { return mWeaponCell; } }
        /// <summary>
        /// Backpack entry for the cell, cast to WeaponItem; it is null when the lookup yields no
        /// weapon, which the lock, sell and equip handlers check before sending.
        /// </summary>
        private WeaponItem mWeaponItem;
        private RoleData mRole;
        /// <summary>
        /// Vouchers matching the weapon's rank; a null list makes SetNotOwnedButtons show a
        /// disabled no-voucher button.
        /// </summary>
        private List<VoucherInBackpack> mCanUseVouchers;
        /// <summary>
        /// Data row of the material item needed for the exchange; null means the material block is
        /// disabled and direct buy is only shown by the purchasability rules.
        /// </summary>
        private Data_Item mRequireItemData;
        private IconLoader mMaterialIconLoader;

        protected override void Awake()
        {
            base.Awake();

            m_PowerTitleText.text = Localization.Get("lobby/共用武器/介面訊息02");

            m_EquipButton.Button.onClick.AddListener(EquipButton_OnClick);
            m_LockButton.Button.onClick.AddListener(LockButton_OnClick);
            m_SellButton.Button.onClick.AddListener(SellButton_OnClick);
            m_UpgradeButton.Button.onClick.AddListener(UpgradeButton_OnClick);
            m_ExchangeButton.Button.onClick.AddListener(ExchangeButton_OnClick);
            m_DirectBuyButton.Button.onClick.AddListener(DirectBuyButton_OnClick);
            m_ChestBuyButton.Button.onClick.AddListener(ChestBuyButton_OnClick);
            m_VoucherButton.Button.onClick.AddListener(VoucherButton_OnClick);

            m_EquipButton.ButtonText.text = Localization.Get("lobby/道具拆分/介面訊息03");
            m_SellButton.ButtonText.text = Localization.Get("調整武器/介面訊息7");
            m_UpgradeButton.ButtonText.text = Localization.Get("調整武器/介面訊息8");
            m_ExchangeButton.ButtonText.text = Localization.Get("介面文字/兌換");
            m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
            m_ChestBuyButton.ButtonText.text = Localization.Get("介面文字/寶箱抽碎片", "寶箱抽碎片");
            m_VoucherButton.ButtonText.text = Localization.Get("介面文字/使用兌換券", "使用兌換券");

            mUnLockText = Localization.Get("調整武器/介面訊息29");
            mLockText = Localization.Get("調整武器/介面訊息6");

            // Loads textures into the material icon; SetMaterialInfo drives it with the material's
            // icon path.
            mMaterialIconLoader = new IconLoader(m_ExchangeInfo.RequireItemImage,
                this, IconLoadPreAction.Default);

            m_ExchangeInfo.RequireItemButton.onClick.AddListener(
                () =>{
                    // The listener reads mRequireItemData at click time, so it follows the latest
                    // refresh rather than the value at Awake.
                    if (LobbyModal.Instance != null && mRequireItemData != null)
                    {
                        LobbyModal.Instance.ItemDetailDialog.Show(mRequireItemData.Id);
                    }
            });


            // Replaces the serialized reference with a fresh copy parented under this panel, so
            // all later calls act on the copy; Init must run before Show or UpdateData use it.
            m_WeaponParam = m_WeaponParam.gameObject.InstantiateTo(gameObject).GetComponent<WeaponParamInfo>();
            m_WeaponParam.Init(m_ExtraInfo);
            m_WeaponParam.AddShowBtnEvent(WeaponParam_Callback);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_EquipButton.Button.onClick.RemoveAllListeners();
            m_LockButton.Button.onClick.RemoveAllListeners();
            m_SellButton.Button.onClick.RemoveAllListeners();
            m_UpgradeButton.Button.onClick.RemoveAllListeners();
            m_ExchangeButton.Button.onClick.RemoveAllListeners();
            m_DirectBuyButton.Button.onClick.RemoveAllListeners();
            m_ChestBuyButton.Button.onClick.RemoveAllListeners();
            m_VoucherButton.Button.onClick.RemoveAllListeners();
            m_ExchangeInfo.RequireItemButton.onClick.RemoveAllListeners();
        }

        private void LockButton_OnClick()
        {
                if (mWeaponItem == null)
                    return;

                // Doubled braces emit literal braces, e.g. backpack id 42 yields
                // trigger_weapon_lock {"id":"42"}.
                string requestStr = string.Format("trigger_weapon_lock {{\"id\":\"{0}\"}}", 
                    mWeaponCell.backpackID);
                var request = SocketRequestFactory.Create(SocketReqMode.Default , requestStr);
                request.SetContent(string.Empty);
                request.Send();
        }

        private void SellButton_OnClick()
        {
            // Locked weapons (locked == 1) are not sold; the request sells one unit of the
            // backpack entry.
            if (mWeaponItem == null || mWeaponItem.Value.locked == 1)
                return;

            // do sell
            var requestStr = string.Format("sell_item {{\"id\":\"{0}\",\"item_num\":\"1\"}}", 
                mWeaponCell.backpackID);
            var request = SocketRequestFactory.Create(SocketReqMode.Default, requestStr);
            request.SetContent(string.Empty);
            request.Send();
        }

        private void EquipButton_OnClick()
        {
            if (mWeaponItem == null)
                return;
 
            // The role name is lowercased in the request body, before the backpack id.
            var requestStr = string.Format("equip_weapon {{\"role\":\"{0}\",\"id\":\"{1}\"}}",
                mRole.Name.ToLower(), mWeaponCell.backpackID);
            var request = SocketRequestFactory.Create(SocketReqMode.Default, requestStr);
            request.SetContent(string.Empty);
            request.Send();
        }

        private void UpgradeButton_OnClick()
        {
            if (Ixvirex.Lobby.Instance != null)
            {
                // The upgrade page receives the backpack id and the role, in that order.
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersWeaponParameterUpgrade, 
                    new object[] { mWeaponCell.backpackID, mRole });
            }
        }

        private void ExchangeButton_OnClick()
        {
            if (mRequireItemData == null)
                return;

            // 檢查是否高級英雄
            if (mRole.IsMock || mRole.IsTrial)
            {
                string content = Localization.Get("系統訊息/禁止兌換武器", "請先取得英雄再進行武器兌換");
                HintPanel.Show(string.Empty, content, HintPanel.ButtonType.確認, 40);
            }
            else if (LobbyModal.Instance != null)
            {
                // mExchangeInfo holds what SetMaterialInfo last wrote for this weapon.
                LobbyModal.Instance.ExchangeWeaponModal.Show(ExchangeModalType.exchage, mExchangeInfo);
            }
        }

        private void DirectBuyButton_OnClick()
        {
            // 檢查是否高級英雄
            if (mRole.IsMock || mRole.IsTrial)
            {
                string content = Localization.Get("系統訊息/禁止兌換武器", "請先取得英雄再進行武器兌換");
                HintPanel.Show(string.Empty, content, HintPanel.ButtonType.確認, 40);
                return;
            }

            // BuyPath chooses the purchase route: 1 opens the IAP page, 2 opens the chest store, 3
            // does nothing, and any other value opens the fragment purchase modal.
            switch(mRequireItemData.IGrocery.BuyPath)
            {
                case 1:
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap, new object[0]);
                    break;
                case 2:
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Store, StoreCategory.Chests);
                    break;
                case 3:
                    break;
                default:
                {
                    // Quantity still missing, e.g. 50 required and 32 owned gives 18.
                    int remainNum = mWeaponCell.Detail.所需數量 - mWeaponCell.OwnedMaterial;
                    LobbyModal.Instance.PurchaseItemModal.Show(PurchaseItemType.Fragments, mRequireItemData, remainNum);
                    break;
                }
            }
        }

        private void ChestBuyButton_OnClick()
        {
            // 檢查是否高級英雄
            if (mRole.IsMock || mRole.IsTrial)
            {
                string content = Localization.Get("系統訊息/禁止兌換武器", "請先取得英雄再進行武器兌換");
                HintPanel.Show(string.Empty, content, HintPanel.ButtonType.確認, 40);
                return;
            }

            // The page is opened first, then its back action is replaced, so leaving that store
            // page returns to the weapon select page for the same role.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Chests);
            Action callback = () => {
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MembersWeaponSelect, mRole,true);
            };
            Ixvirex.Lobby.Instance.ReplacePageBackAction(LobbyPage.StoreMallItem, callback);


        }

        private void WeaponParam_Callback()
        {
            if (Ixvirex.Lobby.Instance != null)
            {
                // The studio model is shown when the parameter view is closed and hidden when it
                // is open.
                Ixvirex.Lobby.Instance.WeaponStudio.ToggleVisible(!m_WeaponParam.IsOpen);
            }
        }

        private void VoucherButton_OnClick()
        {
            // 檢查是否高級英雄
            if (mRole.IsMock || mRole.IsTrial)
            {
                string content = Localization.Get("系統訊息/禁止兌換武器", "請先取得英雄再進行武器兌換");
                HintPanel.Show(string.Empty, content, HintPanel.ButtonType.確認, 40);
                return;
            }

            if (null != LobbyModal.Instance.VoucherModel)
            {
                // Passes the cell and the rank-matched voucher list to the voucher modal.
                LobbyModal.Instance.VoucherModel.Show(mWeaponCell, mCanUseVouchers);
            }
        }

        public override void Show(params object[] args)
        {
            try
            {
                // args[0] must be a WeaponCellData and args[1] a RoleData; a bad cast or a missing
                // argument is caught and logged after the canvas is already enabled.
                m_Canvas.enabled = true;
                mWeaponCell = (WeaponCellData)args[0];
                mRole = (RoleData)args[1];

                mWeaponItem = ClientData.ClientDataManager.Instance.GetItemInBackpack(mWeaponCell.backpackID)
                    as WeaponItem;

                mCanUseVouchers = ClientData.ClientDataManager.Instance.GetAllVouchersInBackpack(mWeaponCell.Detail.品級);

                // Must follow the two lookups above, because the button setup reads mWeaponItem
                // and mCanUseVouchers.
                RefreshDetail();
                m_WeaponParam.Show();
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            // Hiding also closes the extra info canvas, the studio model and the parameter view.
            m_ExtraInfo.Canvas.enabled = false;
            if (Ixvirex.Lobby.Instance != null)
            {
                Ixvirex.Lobby.Instance.WeaponStudio.Hide();
            }
            m_WeaponParam.Hide();
        }

        private void RefreshDetail()
        {
            // Sell is hidden here for every state, and nothing in this class turns it back on.
            m_SellButton.ButtonRoot.SetActive(false);
            m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mWeaponCell.Detail.品級);
            m_NameText.text = Localization.Get(string.Format("道具名稱/{0}", mWeaponCell.Detail.Id));

            // Fetches the material item row; later steps read mRequireItemData, so this must run
            // before the state switch.
            Data.Item.TryGet(mWeaponCell.Detail.兌換道具編號, out mRequireItemData);

            // Owned and Equiped share the owned layout, while NotOwned and EnoughToExchange share
            // the not-owned layout; any other state only logs a warning and leaves the buttons as
            // they were.
            switch (mWeaponCell.State)
            {
                case MemberItemState.Owned:
                case MemberItemState.Equiped:
                    SetOwnedButtons();
                    ShowOwnedDetail();
                    break;
                case MemberItemState.NotOwned:
                case MemberItemState.EnoughToExchange:
                    SetNotOwnedButtons();
                    ShowNotOwnedDetail();
                    break;
                default: 
                        LoggerBase<Willy>.WarningFormat("Not handled state: {0}", mWeaponCell.State);
                break;
            }

            // Runs after the layout methods, so the chest buy button ends up hidden even when
            // SetNotOwnedButtons turned it on.
            m_ChestBuyButton.ButtonRoot.SetActive(false);

            if (Ixvirex.Lobby.Instance != null)
            {
                // Once the studio has shown the model, CheckWeaponParamVisible re-applies an open
                // parameter view.
                Action w_ShowCallback = () => { CheckWeaponParamVisible(); };

                Ixvirex.Lobby.Instance.WeaponStudio.Show(mWeaponCell.Detail.Id, 
                    WeaponDemoPos.Aresnal,w_ShowCallback);
            }
        }

        private void CheckWeaponParamVisible()
        {
            if (m_WeaponParam.IsOpen)
            {
                m_WeaponParam.ParametersButton_OnClick();///武器屬性電子資料
            }
        }

        private void SetOwnedButtons()
        {
            // Acquisition buttons are hidden first; trial roles then also lose equip and upgrade.
            m_VoucherButton.ButtonRoot.SetActive(false);
            m_ExchangeButton.ButtonRoot.SetActive(false);
            m_ChestBuyButton.ButtonRoot.SetActive(false);
            m_DirectBuyButton.ButtonRoot.SetActive(false);

            m_LockButton.ButtonRoot.SetActive(false);

            if (mRole.IsTrial)
            {
                m_EquipButton.ButtonRoot.SetActive(false);
                m_UpgradeButton.ButtonRoot.SetActive(false);
                return;
            }

            bool equiped = mWeaponCell.State == MemberItemState.Equiped;
            // Three cases. Permanent weapons get upgrade (with a notify dot when upgradable) and
            // equip. Expired timed weapons hide every button. Unexpired timed weapons get equip
            // only. In each case where equip shows, it is non-interactable when the cell is
            // already equipped.
            if (mWeaponItem.LeftType == ItemData.LeftTimeType.Forever)
            {
                m_UpgradeButton.ButtonRoot.SetActive(true);
                m_UpgradeButton.NotifyIcon.enabled = mWeaponItem.IsUpgradable();
                m_EquipButton.ButtonRoot.SetActive(true);
                m_EquipButton.Button.interactable = !equiped;

                // The label shows the action opposite to the current lock flag; the lock button
                // itself stays hidden from the step above.
                if (mWeaponItem.Value.locked == 1)
                {
                    m_LockButton.ButtonText.text = mUnLockText;
                }
                else
                {
                    m_LockButton.ButtonText.text = mLockText;
                }
            }
            else if (mWeaponItem.IsExpired())
            {
                m_LockButton.ButtonRoot.SetActive(false);
                m_SellButton.ButtonRoot.SetActive(false);
                m_EquipButton.ButtonRoot.SetActive(false);
                m_UpgradeButton.ButtonRoot.SetActive(false);
                m_ExchangeButton.ButtonRoot.SetActive(false);
                m_DirectBuyButton.ButtonRoot.SetActive(false);
                m_ChestBuyButton.ButtonRoot.SetActive(false);
                m_VoucherButton.ButtonRoot.SetActive(false);
            }
            else
            {
                m_ExchangeButton.ButtonRoot.SetActive(false);
                m_UpgradeButton.ButtonRoot.SetActive(false);
                m_EquipButton.ButtonRoot.SetActive(true);
                m_EquipButton.Button.interactable = !equiped;
            }
        }

        private void ShowOwnedDetail()
        {
            // Power and parameter values come from the owned backpack item combined with the
            // role's gun data.
            m_WeaponParam.UpdateData(mWeaponItem, mRole.GunData);
            m_PowerText.text = mRole.GetRoleFirePowerWithGun(mWeaponItem).ToString();

            m_ExchangeInfo.Root.SetActive(true);
            SetMaterialInfo();

            m_ExtraInfo.LevelText.text = mWeaponItem.Value.level.ToString();
            m_ExtraInfo.DescriptionText.text = Localization.Get(string.Format("tip/{0}", mWeaponItem.Id));
            Ixvirex.Lobby.SetStarSpritesByWeaponLevel(mWeaponItem.Value.level, m_ExtraInfo.StarImages);

            // Permanent weapons hide the remaining-time label; timed ones show it, with the tint
            // chosen by expiry.
            if (mWeaponItem.LeftType == ItemData.LeftTimeType.Forever)
            {
                m_LockImage.enabled = false;
                m_RemainTimeBg.gameObject.SetActive(false);
                m_RemainTime.text = string.Empty;
            }
            else
            {
                m_LockImage.enabled = false;
                m_RemainTimeBg.gameObject.SetActive(true);

                if (mWeaponItem.IsExpired())
                {
                    m_RemainTimeBg.color = m_ExpiredBgColor;
                    double remainMunites = mWeaponItem.GetRemainTime();
                    // Expired: a value above 86400 uses the days retention text, otherwise the
                    // hours one; e.g. 90000 takes the days format.
                    if (remainMunites > 86400d)
                    {
                        m_RemainTime.text = string.Format(Localization.Get("介面文字/武器保留"), TimeTool.GetDays(remainMunites));
                    }
                    else
                    {
                        m_RemainTime.text = string.Format(Localization.Get("介面文字/武器保留小時"), TimeTool.GetHours(remainMunites));
                    }
                }
                else
                {
                    m_RemainTimeBg.color = m_NotExpiredBgColor;
                    double remainMunites = mWeaponItem.GetRemainTime();
                    // Not expired: above 86400 uses days, (3600, 86400] uses hours, and (1800,
                    // 3600] and 1800 or less each use a fixed text without a number; e.g. 7200
                    // takes the hours format.
                    if (remainMunites > 86400d)
                    {
                        m_RemainTime.text = string.Format(Localization.Get("介面文字/武器期限"), TimeTool.GetDays(remainMunites));
                    }
                    else if (remainMunites > 3600d && remainMunites <= 86400d)
                    {
                        m_RemainTime.text = string.Format(Localization.Get("介面文字/武器期限小時"), TimeTool.GetHours(remainMunites));
                    }
                    else if(remainMunites > 1800d && remainMunites <= 3600d)
                    {
                        m_RemainTime.text = Localization.Get("介面文字/武器期限分");
                    }
                    else if(remainMunites <= 1800d)
                    {
                        m_RemainTime.text = Localization.Get("介面文字/武器期限分3");
                    }
                }
            }
        }

        private void SetNotOwnedButtons()
        {
            m_LockButton.ButtonRoot.SetActive(false);
            m_SellButton.ButtonRoot.SetActive(false);
            m_EquipButton.ButtonRoot.SetActive(false);
            m_UpgradeButton.ButtonRoot.SetActive(false);

            // The label is reset first because an earlier refresh may have left a path-specific
            // label.
            m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
            // Exchange shows only when enough material is held; otherwise direct buy shows when
            // the material can be bought.
            bool enoughToExchange = mWeaponCell.State == MemberItemState.EnoughToExchange;
            m_ExchangeButton.ButtonRoot.SetActive(enoughToExchange);
            m_DirectBuyButton.ButtonRoot.SetActive(!enoughToExchange && mRequireItemData != null && mRequireItemData.IsBuyAvailable());

            // A positive BuyPath forces direct buy visible regardless of the line above. It is
            // disabled when the item comes from an activity, and it gets a label per path that
            // matches the click handler's routes.
            if (mRequireItemData != null && mRequireItemData.IGrocery.BuyPath > 0)
            {
                m_DirectBuyButton.ButtonRoot.SetActive(true);
                m_DirectBuyButton.Button.interactable = !mRequireItemData.IsBuyFromActivity();
                switch (mRequireItemData.IGrocery.BuyPath)
                {
                    case 1:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/儲值限定", "儲值限定");
                        break;
                    case 2:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/寶箱抽碎片", "寶箱限定");
                        break;
                    case 3:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/活動限定", "活動限定");
                        break;
                    default:
                        m_DirectBuyButton.ButtonText.text = Localization.Get("介面文字/直購碎片", "直購碎片");
                        break;
                }
            }

            // Chest buy is offered only when the weapon is not exchangeable and no team has been
            // created; RefreshDetail hides it again afterwards.
            m_ChestBuyButton.ButtonRoot.SetActive(!enoughToExchange && !(SingletonBase<TeamInfo>.Instance.IsTeamCreated));

            // Mock roles get black styling on the acquisition buttons and other roles get yellow;
            // the click handlers still refuse mock and trial roles.
            if (mRole.IsMock)
            {
                Ixvirex.Lobby.SetBlackButton(m_ExchangeButton.ButtonText, m_ExchangeButton.Button.image);
                Ixvirex.Lobby.SetBlackButton(m_DirectBuyButton.ButtonText, m_DirectBuyButton.Button.image);
                Ixvirex.Lobby.SetBlackButton(m_ChestBuyButton.ButtonText, m_ChestBuyButton.Button.image);
            }
            else
            {
                Ixvirex.Lobby.SetYellowButton(m_ExchangeButton.ButtonText, m_ExchangeButton.Button.image);
                Ixvirex.Lobby.SetYellowButton(m_DirectBuyButton.ButtonText, m_DirectBuyButton.Button.image);
                Ixvirex.Lobby.SetYellowButton(m_ChestBuyButton.ButtonText, m_ChestBuyButton.Button.image);
            }

            // The voucher button is hidden for mock or trial roles or when 不開放試用 is 1. When the
            // list is null it is shown disabled with a no-voucher label; otherwise it is enabled.
            if (mRole.IsMock || mRole.IsTrial || mWeaponCell.Detail.不開放試用 == 1)
            {
                m_VoucherButton.ButtonRoot.SetActive(false);
            }
            else if (mCanUseVouchers == null)
            {
                m_VoucherButton.ButtonRoot.SetActive(true);
                Ixvirex.Lobby.SetBlackButton(m_VoucherButton.ButtonText, m_VoucherButton.Button.image);
                m_VoucherButton.ButtonText.text = Localization.Get("介面文字/沒有兌換券", "沒有兌換券");
                m_VoucherButton.Button.interactable = false;
            }
            else
            {
                EnableVoucherButton();
            }
        }

        private void ShowNotOwnedDetail()
        {
            // With no backpack item, power and parameters come from a cached item for the weapon
            // id; when none is cached, those values keep what the previous display set.
            var weaponItem = WeaponItem.GetCachedWeaponItem(mWeaponCell.Detail.Id);
            if (weaponItem != null)
            {
                m_PowerText.text = mRole.GetRoleFirePowerWithGun(weaponItem).ToString();
                m_WeaponParam.UpdateData(weaponItem, mRole.GunData);
            }

            // Not-owned weapons always display level 1 with the level-1 stars.
            m_ExtraInfo.LevelText.text = "1";
            m_ExtraInfo.DescriptionText.text = Localization.Get(string.Format("tip/{0}", mWeaponCell.Detail.Id));
            Ixvirex.Lobby.SetStarSpritesByWeaponLevel(1, m_ExtraInfo.StarImages);
            
            m_LockImage.enabled = false;
            m_RemainTimeBg.gameObject.SetActive(false);
            m_RemainTime.text = string.Empty;

            m_ExchangeInfo.Root.SetActive(true);
            SetMaterialInfo();
        }

        private void EnableVoucherButton()
        {
            // Restores the yellow style, label and interactable state that the null-voucher branch
            // may have changed on an earlier refresh.
            if (mCanUseVouchers != null)
            {
                m_VoucherButton.ButtonRoot.SetActive(true);
                Ixvirex.Lobby.SetYellowButton(m_VoucherButton.ButtonText, m_VoucherButton.Button.image);
                m_VoucherButton.ButtonText.text = Localization.Get("介面文字/使用兌換券", "使用兌換券");
                m_VoucherButton.Button.interactable = true;
            }
        }

        private void SetMaterialInfo()
        {
            if (mRequireItemData != null)
            {
                m_ExchangeInfo.RequireItemImage.enabled = true;
                m_ExchangeInfo.RequireItemButton.interactable = true;

                // Owned or equipped weapons show a full bar regardless of the material count.
                bool completed = mWeaponCell.State == MemberItemState.Owned || mWeaponCell.State == MemberItemState.Equiped;

                // set progress bar
                m_ExchangeInfo.ProgressBarSlider.gameObject.SetActive(true);
                m_ExchangeInfo.ProgressBarSlider.maxValue = mWeaponCell.Detail.所需數量;
                m_ExchangeInfo.ProgressBarSlider.value = completed ?
                    mWeaponCell.Detail.所需數量 : mWeaponCell.OwnedMaterial;

                // set slider color and text
                if (mWeaponCell.State == MemberItemState.NotOwned)
                {
                    // NotOwned gets a red fill and a red owned count, e.g. 12 of 30 gives
                    // <color=red>12</color>/30.
                    m_ExchangeInfo.ProgressFillImage.color = Color.red;
                    m_ExchangeInfo.RequireCountText.text = string.Format("<color=red>{0}</color>/{1}",
                        mWeaponCell.OwnedMaterial, mWeaponCell.Detail.所需數量);
                }
                else
                {
                    m_ExchangeInfo.ProgressFillImage.color = Ixvirex.Lobby.YELLOW_COLOR;
                    // EnoughToExchange shows owned/required, e.g. 30/30; owned or equipped shows
                    // the owned count alone.
                    m_ExchangeInfo.RequireCountText.text = completed ? string.Format("{0}",
                        mWeaponCell.OwnedMaterial) : string.Format("{0}/{1}",
                        mWeaponCell.OwnedMaterial, mWeaponCell.Detail.所需數量);

                    // The exchange payload uses the weapon's icon for the item and the localized
                    // material name.
                    mExchangeInfo.ItemIconPath = string.Format("pic/item/{0}", mWeaponCell.Detail.ICON圖號);
                    mExchangeInfo.MaterialName = Localization.Get(string.Format("道具名稱/{0}", 
                         mWeaponCell.Detail.兌換道具編號));
                    mExchangeInfo.ExchangeItemName = Localization.Get(string.Format("道具名稱/{0}",
                         mWeaponCell.Detail.Id));
                    mExchangeInfo.RequireCount = mWeaponCell.Detail.所需數量;
                    mExchangeInfo.ItemID = mWeaponCell.Detail.Id;
                }

                // The material's own icon is loaded into the block.
                string requireIconPath = string.Format("pic/item/{0}", mRequireItemData.ICON圖號);
                mMaterialIconLoader.Load(requireIconPath, string.Empty);
            }
            else
            {
                // Without a material row the block stays active, but its icon, button and slider
                // are disabled, and the payload's MaterialName falls back to the raw 兌換道具編號.
                m_ExchangeInfo.RequireItemImage.enabled = false;
                m_ExchangeInfo.RequireItemButton.interactable = false;
                m_ExchangeInfo.RequireItemName.text = string.Empty;
                m_ExchangeInfo.RequireItemImage.texture = null;
                mExchangeInfo.MaterialName = mWeaponCell.Detail.兌換道具編號;
                m_ExchangeInfo.ProgressBarSlider.gameObject.SetActive(false);
            }
        }
    }
}
