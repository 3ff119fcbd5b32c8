/*
 * Shows the details of one backpack item and opens the sell dialog for it. UpdateData fills the
 * title, description, background and rank sprites, price and icon from the item's table data. When
 * the item can be sold, it also stores a snapshot in mSellInfo, which the sell button passes to
 * LobbyModal's SellItemModal. Open and Close only toggle the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Store.ItemBox
{
    public class ItemDetailPanel : MonoBehaviour
    {
        #region SerializeFields
        [SerializeField]
        private Text    m_ItemTitle;
        [SerializeField]
        private RawImage m_ItemIcon;
        [SerializeField]
        private Image   m_ItemBG;
        [SerializeField]
        private Text    m_DescriptionTitle;
        [SerializeField]
        private Text    m_Description;
        [SerializeField]
        private Text    m_Prices;
        [SerializeField]
        private Button  m_SellButton;
        [SerializeField]
        private Text    m_SellButtonText;
        [SerializeField]
        private Image   m_RankImage;
        #endregion SerializeFields

        #region Fields
        private Data_Item   mItemData;
        private IconLoader  mIconLoader;
        /// <summary>
        /// Filled only for items with a positive recycle price; ShowSellItemPanel sends it as it
        /// stands.
        /// </summary>
        private ItemSellInfo mSellInfo = default(ItemSellInfo);
        /// <summary>
        /// Stays empty within this class, so an unsellable item shows a blank price.
        /// </summary>
        private string      mSellInvalidText = string.Empty;
        #endregion Fields

        #region Methods

        #region MonoBehaviour Callback
        private void Awake()
        {
            m_DescriptionTitle.text = Localization.Get("軍械庫/介面訊息09");
            mIconLoader = new IconLoader(m_ItemIcon, this, IconLoadPreAction.Default);
            m_SellButton.onClick.AddListener(ShowSellItemPanel);
        }

        private void OnDestroy()
        {
            m_SellButton.onClick.RemoveAllListeners();
        }
        #endregion MonoBehaviour Callback

        #region Public Methods
        public void Open()
        {
            this.gameObject.SetActive(true);
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// When either data object is null, backpackId itself is written into the title,
        /// description and price, and the sell button is hidden.
        /// </summary>
        public void UpdateData(string backpackId, ItemData itemdata, Data_Item dataitem)
        {
            mItemData = dataitem;
            if (itemdata != null && mItemData != null)
            {
                // 碎片用STAR，武器用RANK
                bool isWeapon = mItemData.道具類別 == 11;
                // Computed once and reused for the weapon rank badge, e.g. a weapon with 品級 3 gets
                // both the background and the badge for rank 3.
                int bgRank = isWeapon ? mItemData.品級 : mItemData.品階類別;
                m_ItemBG.sprite = Ixvirex.Lobby.GetBGRankSprite(bgRank);
                m_ItemTitle.text = Localization.Utility.GetItemName(mItemData);
                m_Description.text = Localization.Utility.GetItemInfo(mItemData);
                m_SellButton.gameObject.SetActive(true);
                if (isWeapon)
                {
                    m_RankImage.enabled = true;
                    m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(bgRank);
                }
                else if (mItemData.品級 > 0)
                {
                    m_RankImage.enabled = true;
                    m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mItemData.品級);
                }
                else
                {
                    m_RankImage.enabled = false;
                }
                // A recycle price of zero or below makes the item unsellable. The button is
                // disabled and relabelled, and mSellInfo keeps whatever it held before.
                if (mItemData.回收價格 <= 0)
                {
                    m_Prices.text = mSellInvalidText;
                    m_SellButton.interactable = false;
                    m_SellButtonText.text = Localization.Get("軍械庫/介面訊息17","禁止出售");
                }
                else
                {
                    m_Prices.text = dataitem.回收價格.ToString();
                    m_SellButton.interactable = true;
                    m_SellButtonText.text = Localization.Get("軍械庫/介面訊息12","出售");
                    // 出售介面資訊更新
                    mSellInfo.BackPackID = backpackId;
                    mSellInfo.ItemIconPath = string.Format("pic/item/{0}", dataitem.ICON圖號);
                    mSellInfo.ItemName = m_ItemTitle.text;
                    // MaxCount is the owned count from the backpack entry, and PerSellPrice is the
                    // table's recycle price.
                    mSellInfo.MaxCount = itemdata.Count;
                    mSellInfo.PerSellPrice = dataitem.回收價格;
                    mSellInfo.Rank = dataitem.IGrocery.Type == 11 ? dataitem.品級 : dataitem.品階類別;
                }
            }
            else
            {
                m_ItemTitle.text = backpackId;
                m_Description.text = backpackId;
                m_Prices.text = backpackId;
                m_ItemIcon.texture = null;
                m_SellButton.gameObject.SetActive(false);
            }
            // The icon loads whenever the table data has an icon number, even if itemdata was
            // null. Otherwise the icon is cleared, and a missing icon is logged for any item that
            // has table data.
            if (mItemData != null && !string.IsNullOrEmpty(mItemData.ICON圖號))
            {
                string iconUrl = string.Format("pic/item/{0}", mItemData.ICON圖號);
                mIconLoader.Load(iconUrl, string.Empty);
            }
            else
            {
                if (mItemData != null)
                {
                    DebugHelper.LogErrorFormat("軍械庫材料介面 無{0}圖片", mItemData.Id);
                }
                m_ItemIcon.texture = null;
            }
        }
        #endregion Public Methods
        #region Private Methods
        private void ShowSellItemPanel()
        {
            // The sell panel opens only when the LobbyModal singleton exists.
            if (LobbyModal.Instance != null)
            {
                LobbyModal.Instance.SellItemModal.Show(mSellInfo);
            }
        }
        #endregion Private Methods
        #endregion Methods
    }
}
