/*
 * Shows the purchase options for one backpack weapon and sends the purchase request. Show stores
 * the backpack id and weapon, hides the buttons and sends a weapon_cbuy_info socket request.
 * Event_RenewWeaponInfo then fills one pooled cell per returned option, cloning m_Sample when the
 * pool is too small. Picking a cell records its index and enables the buy button, and OnClick_Buy
 * sends weapon_cbuy with that option's currency, price and time limit. Event_RenewWeapon then
 * either locks the bought cell and shows the confirm button, or restores the buy layout and shows
 * the error.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;

namespace Ixvirex.UI.Lobby.Members
{
    public class MembersWeaponBuyPanel : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        private Transform m_Root = null;

        [SerializeField]
        private MembersWeaponBuyCell m_Sample = null;

        [SerializeField]
        private Text m_Title = null;

        [SerializeField]
        private ButtonEx m_BuyButton = null;

        [SerializeField]
        private ButtonEx m_ConfirmButton = null;

        [SerializeField]
        private Button m_CloseButton = null;

        [SerializeField]
        private Text m_BuyButtonTxt = null;

        [SerializeField]
        private Text m_ConfirmButtonTxt = null;

        /// <summary>
        /// Pool of reusable cells that only grows; cell i shows mBuyInfos[i] while i is below the
        /// latest list count.
        /// </summary>
        private List<MembersWeaponBuyCell> mCells = new List<MembersWeaponBuyCell>();

        /// <summary>
        /// Replaced as a whole by the list from each successful info reply, so mSelectedIndex
        /// indexes this list and mCells together.
        /// </summary>
        private List<RenewWeaponData.WeaponBuyInfo> mBuyInfos = new List<RenewWeaponData.WeaponBuyInfo>();

        private string mBackpackID = null;

        private WeaponItem mWeaponData = null;

        /// <summary>
        /// -1 means nothing is selected; it is reset on close, and the buy button stays
        /// non-interactable until a cell sets it.
        /// </summary>
        private int mSelectedIndex = -1;

        protected override void Awake()
        {
            // Subscribed for the panel's lifetime and removed in OnDestroy, so socket replies are
            // handled even while the panel is hidden.
            ClientData.Instance.Socket_RenewWeaponInfo += this.Event_RenewWeaponInfo;
            ClientData.Instance.Socket_RenewWeapon += this.Event_RenewWeapon;
            m_BuyButton.onClick.AddListener(OnClick_Buy);
            m_ConfirmButton.onClick.AddListener(OnClick_Close);
            // 關閉介面
            m_CloseButton.onClick.AddListener(OnClick_Close);
        }

        protected override void OnDestroy()
        {
            ClientData.Instance.Socket_RenewWeaponInfo -= this.Event_RenewWeaponInfo;
            ClientData.Instance.Socket_RenewWeapon -= this.Event_RenewWeapon;
            m_BuyButton.onClick.RemoveListener(OnClick_Buy);
            m_ConfirmButton.onClick.RemoveListener(OnClick_Close);
            // 關閉介面
            m_CloseButton.onClick.RemoveListener(OnClick_Close);
        }

        /// <summary>
        /// Expects _args[0] as the backpack id string and _args[1] as a WeaponItem; mWeaponData.Id
        /// is read at once, so the second argument must be a WeaponItem. The buttons stay hidden
        /// until the info reply arrives.
        /// </summary>
        public override void Show(params object[] _args)
        {
            m_Canvas.enabled = true;
            m_CanvasGroup.alpha = 1.0f;
            m_CanvasGroup.blocksRaycasts = true;

            this.HideAllButtons();
            m_BuyButtonTxt.text = Localization.Get("lobby/道具/介面訊息01");
            m_ConfirmButtonTxt.text = Localization.Get("lobby/道具拆分/介面訊息01");

            var backpackID = _args[0] as string;
            var weaponData = _args[1] as WeaponItem;

            // Reopening the same weapon leaves the old cells visible until the reply refreshes
            // them; a different weapon hides them first so stale options never show.
            if(mBackpackID != backpackID)
            {
                // 開啟不同武器時隱藏所有舊UI
                for(int i = 0; i < mCells.Count; ++i)
                {
                    mCells[i].gameObject.SetActive(false);
                }
            }
            mBackpackID = backpackID;
            mWeaponData = weaponData;
            m_Title.text = Localization.GetFormat("道具名稱/{0}", mWeaponData.Id);

            // 發送請求
            var query = new Hashtable();
            // A null id is sent as an empty string.
            query.Add("id", mBackpackID ?? string.Empty);
            string requestData = string.Format("weapon_cbuy_info {0}", MiniJSON.Encode(query));
            SocketRequestFactory.Create(SocketReqMode.Default, requestData).Send();
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.alpha = 0.0f;
            m_CanvasGroup.blocksRaycasts = false;
        }

        private void HideAllButtons()
        {
            m_BuyButton.gameObject.SetActive(false);
            m_ConfirmButton.gameObject.SetActive(false);
            m_CloseButton.gameObject.SetActive(false);
        }

        private void OnClick_Buy()
        {
            // 直接購買
            RenewWeaponData.WeaponBuyInfo weaponBuyInfo = mBuyInfos[mSelectedIndex];
            var table = new Hashtable();
            table.Add("id", mBackpackID);
            table.Add("money_type", (int)weaponBuyInfo.Currency);
            table.Add("price", weaponBuyInfo.Price);
            table.Add("time_limit", weaponBuyInfo.ExpiryDate);
            string requestData = string.Format("weapon_cbuy {0}", MiniJSON.Encode(table));
            SocketRequestFactory.Create(SocketReqMode.Default, requestData).Send();
        }

        /// <summary>
        /// The confirm and close buttons both route here; every cell is unselected so the next open
        /// starts with no selection.
        /// </summary>
        private void OnClick_Close()
        {
            mSelectedIndex = -1;
            for(int i = 0; i < mCells.Count; ++i)
            {
                mCells[i].Unselect();
            }
            Hide();
        }

        /// <summary>
        /// Invoked by a cell when it is picked; it keeps at most one cell selected by unselecting
        /// all the others.
        /// </summary>
        private void Callback_OnSelect(MembersWeaponBuyCell _cell)
        {
            for(int i = 0; i < mCells.Count; ++i)
            {
                MembersWeaponBuyCell cell = mCells[i];
                if(cell == _cell)
                {
                    mSelectedIndex = i;
                    m_BuyButton.interactable = true;
                }
                else
                {
                    cell.Unselect();
                }
            }
        }

        /// <summary>
        /// The close button is always revealed. On failure nothing else changes, so the buy button
        /// stays hidden from Show. Example: with 5 pooled cells and 3 options, cells 0–2 are filled
        /// and 3–4 hidden; with 7 options, two cells are created first.
        /// </summary>
        private void Event_RenewWeaponInfo(bool _result, string _error, List<RenewWeaponData.WeaponBuyInfo> _list)
        {
            RequestBase.HideUI();
            m_CloseButton.gameObject.SetActive(true);
            if(_result)
            {
                mBuyInfos = _list;

                //分配已生成cell,不足時生成
                var cellDiff = _list.Count - mCells.Count;
                if(cellDiff > 0)
                {
                    // Numbering continues from the pool size, so a pool of 5 adds Cell_6 and
                    // Cell_7.
                    var cellNum = mCells.Count;
                    for(int i = 0; i < cellDiff; ++i)
                    {
                        cellNum++;
                        var cell = this.CreateCell();
                        cell.name = string.Format("Cell_{0}", cellNum);
                        cell.OnSelectCallback = Callback_OnSelect;
                        mCells.Add(cell);
                    }
                }

                int listCount = _list.Count;
                for(int i = 0; i < mCells.Count; ++i)
                {
                    var cell = mCells[i];
                    if(i < listCount)
                    {
                        cell.gameObject.SetActive(true);
                        cell.SetParam(_list[i], mWeaponData);
                    }
                    else
                    {
                        cell.gameObject.SetActive(false);
                    }
                }
                m_BuyButton.gameObject.SetActive(true);
                // Buying stays disabled until Callback_OnSelect enables it.
                m_BuyButton.interactable = false;
                m_ConfirmButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// On success the bought cell is locked and the others are hidden, leaving only the confirm
        /// button, which closes the panel. On failure the title and the buy and close buttons come
        /// back.
        /// </summary>
        private void Event_RenewWeapon(bool _result, string _error)
        {
            RequestBase.HideUI();
            if(_result)
            {
                for(int i = 0; i < mCells.Count; ++i)
                {
                    var cell = mCells[i];
                    if(i == mSelectedIndex)
                    {
                        cell.Unselect();
                        cell.Lock();
                    }
                    else
                    {
                        cell.gameObject.SetActive(false);
                    }
                }

                m_BuyButton.gameObject.SetActive(false);
                m_ConfirmButton.gameObject.SetActive(true);
                m_CloseButton.gameObject.SetActive(false);
                m_Title.text = Localization.Get("商店/購買成功");
            }
            else
            {
                m_BuyButton.gameObject.SetActive(true);
                m_ConfirmButton.gameObject.SetActive(false);
                m_CloseButton.gameObject.SetActive(true);
                m_Title.text = Localization.GetFormat("道具名稱/{0}", mWeaponData.Id);

                // 顯示錯誤訊息
                ErrorHandler.ShowError(_error);
            }
        }

        /// <summary>
        /// Clones the sample under m_Root, resets its scale, zeroes the offsets so it fills its
        /// anchors, and flattens z to 0.
        /// </summary>
        private MembersWeaponBuyCell CreateCell()
        {
            GameObject obj = GameObject.Instantiate(m_Sample.gameObject) as GameObject;
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.SetParent(m_Root);
            rt.SetDefaultScale();
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
            Vector3 pos = rt.localPosition;
            pos.z = 0.0f;
            rt.localPosition = pos;

            return obj.GetComponent<MembersWeaponBuyCell>();
        }
    }
}
