/*
 * Lets the player pick one backpack voucher to apply to a weapon. Show takes the weapon's
 * WeaponCellData from args[0] and the voucher list from args[1]. It fills one cell per voucher, up
 * to the number of cells, hides the rest and selects the first voucher. Cell clicks record the
 * chosen voucher's backpack ID. Confirm sends a use_item request with that ID and the weapon ID,
 * then clears the selection.
 */
namespace Ixvirex.UI.Lobby
{
    using System;
    using System.Collections.Generic;
    using Assets.Script.UI.Lobby;
    using UnityEngine;
    using UnityEngine.UI;
    /// <summary>
    /// 商店兌換券Modal
    /// </summary>
    public class VoucherModel : FullScreenDialog
    {
        [SerializeField]
        private Text m_ItemTitle = default;
        [SerializeField]
        private Text m_BuyTitle = default;

        Members.WeaponCellData mWeaponData;
        List<ClientData.VoucherInBackpack> mVouchers;

        /// <summary>
        /// Set from the weapon's Detail.Id on each valid Show and sent as weapon_id.
        /// </summary>
        public string TargetWeaponItemID { get; set; }

        [SerializeField]
        private VoucherItemCellView[] m_Cells = new VoucherItemCellView[0];
        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                // The icon loader must exist before RefreshUI calls UpdateInfo on the cells.
                this.m_Cells[i].InitIconLoader(this);
                this.m_Cells[i].EVENT_CELL_SELECTED += EventCellSelected;
            }
        }
        protected override void OnDestroy()
        {
            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                this.m_Cells[i].EVENT_CELL_SELECTED -= EventCellSelected;
            }
            base.OnDestroy();
        }

        public override void Show(params object[] args)
        {
            base.Show();

            mWeaponData = args[0] as Members.WeaponCellData;
            mVouchers = args[1] as List<ClientData.VoucherInBackpack>;
            // If either argument is missing or of the wrong type, Show returns after base.Show
            // without enabling the canvas.
            if (mWeaponData == null || mVouchers == null)
            {
                return;
            }

            this.m_Canvas.enabled = true;
            GD_Extension.SetActiveWithAlpha(this.m_CanvasGroup, true);
            TargetWeaponItemID = mWeaponData.Detail.Id;
            RefreshUI();
            // The first voucher is selected by default. With an empty list this does nothing, and
            // the previous selection ID stays in place.
            EventCellSelected(0);
        }

        
        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();
            // Without a selected voucher, nothing is sent.
            if (string.IsNullOrEmpty(selectVoucher_BackpackId))			{
			return;
			}
            VoucherSendData sendData = new VoucherSendData();
            sendData.id = selectVoucher_BackpackId;
            sendData.weapon_id = TargetWeaponItemID;
            var json = JsonTools.ToJson(sendData);

            var req = string.Format("use_item {0}", json);
            SocketRequestFactory.Create(SocketReqMode.Default, req).Send();

            // Clearing the selection means a second confirm sends nothing until a voucher is
            // selected again.
            mWeaponData = null;
            selectVoucher_BackpackId = string.Empty;
        }

        private void RefreshUI()
        {
            m_BuyTitle.text = Localization.Get("介面文字/兌換", "兌換");
            m_ItemTitle.text = Localization.Get("道具名稱/" + mWeaponData.Detail.Id);

            int count = 0;
            foreach (ClientData.VoucherInBackpack data in mVouchers)
            {
                // Vouchers beyond the number of cells are not shown.
                if (count >= m_Cells.Length)
                {
                    break;
                }

                m_Cells[count].gameObject.SetActive(true);
                VoucherWeapon _data = new VoucherWeapon(data, mWeaponData);
                m_Cells[count].UpdateInfo(_data, count);
                count++;
            }

            for (; count < m_Cells.Length; count++)
            {
                // Cells left over after the vouchers are deactivated. EventCellSelected relies on
                // this, since it stops at the first inactive cell.
                m_Cells[count].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Holds the backpack ID of the selected voucher. An empty value means nothing is selected.
        /// </summary>
        string selectVoucher_BackpackId = string.Empty;
        private void EventCellSelected(int _index)
        {
            // An index past the voucher list is ignored, leaving both the selection and the
            // borders unchanged.
            if (mVouchers == null || _index >= mVouchers.Count)
            {
                return;
            }

            selectVoucher_BackpackId = mVouchers[_index].BackpackID;
            for (int i = 0; i < this.m_Cells.Length; i++)
            {
                // Active cells always form a prefix of the array, so the first inactive cell ends
                // the loop.
                if (!m_Cells[i].gameObject.activeSelf)
                {
                    break;
                }
                m_Cells[i].SelectedBorder(i == _index);
            }
        }
    }

    /// <summary>
    /// Wraps one backpack voucher entry. VoucherItemCellView displays only the VoucherWeapon
    /// subtype.
    /// </summary>
    public class VoucherDataBase
    {
        public ClientData.VoucherInBackpack mData;
        public VoucherDataBase(ClientData.VoucherInBackpack _data)
        {
            mData = _data;
        }
    }

    /// <summary>
    /// Pairs a voucher entry with the weapon it would be used on.
    /// </summary>
    public class VoucherWeapon : VoucherDataBase
    {
        public Members.WeaponCellData mWeaponData;
        public VoucherWeapon(ClientData.VoucherInBackpack _data, Members.WeaponCellData _weaponData) : base(_data)
        {
            mWeaponData = _weaponData;
        }
    }

    /// <summary>
    /// JsonTools turns this payload into JSON for the use_item request: the voucher's backpack ID
    /// and the target weapon ID.
    /// </summary>
    [Serializable]
    public class VoucherSendData
    {
        public string id;
        public string weapon_id;
    }
}
