/*
 * Holds the widgets of one store item slot and redraws them from a StoreItemCellViewData. The
 * owning view calls Init once to hook up the button and UpdateData whenever the slot gets new
 * data. It calls Update every frame to tick a free chest countdown, and Destroy when finished.
 * RefreshCellView runs price, tag, content and border setup in turn, and hides the slot when it
 * has no data. Clicks are forwarded through CellClicked with the bound data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace Ixvirex.UI.Lobby.Store
{
    /// <summary>
    /// Cell view 的內部類別, 方便操作
    /// </summary>
    [System.Serializable]
    internal class StoreItemCell
    {
        public GameObject Root;
        public Button Button;
        public Image BackgroundImage;
        public Image BorderImage;
        public Image SellTagImage;
        public Text SellTagText;
        public RawImage ItemIconImage;
        public Text ItemNameText;
        public Image WeaponRankImage;
        public Image ExtraIcon;
        public Text ExtraInfo;

        /// <summary>
        /// Starts with a no-op subscriber, so raising it needs no null check until Destroy clears
        /// it.
        /// </summary>
        public event UnityAction<StoreItemCellViewData> CellClicked = new UnityAction<StoreItemCellViewData>(a => { });
        private StoreItemCellViewData mData;

        private IconLoader mIconLoader;
        /// <summary>
        /// Last selection state drawn; SetCellFrameSelected compares against it to skip repeated
        /// border changes.
        /// </summary>
        private bool mIsSelected;

        #region OnClick
        public void Init()
        {
            Button.onClick.AddListener(CellButton_OnClick);
        }

        public void Destroy()
        {
            Button.onClick.RemoveListener(CellButton_OnClick);
            // Drops all subscribers so the cell no longer references its listeners.
            CellClicked = null;
        }

        private void CellButton_OnClick()
        {
            CellClicked(mData);
        }
        #endregion
        #region Update View

        public void UpdateData(StoreItemCellViewData _data, MonoBehaviour _mono)
        {
            mData = _data;
            // The loader is created once, with the first MonoBehaviour passed, and reused for
            // later data.
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(ItemIconImage, _mono);
            }
            RefreshCellView();
        }

        public void RefreshCellView()
        {
            // Null data means an empty slot: the root is hidden and no other setup runs.
            if (mData == null)
            {
                Root.SetActive(false);
                return;
            }

            Root.SetActive(true);

            // Each setup step below reads mData, so all of them rely on it being non-null.
            SetupDefaultBuyPrice();
            SetupCellTag();
            RefreshContent();
            SetCellFrameSelected();
        }

        /// <summary>
        /// 設定購買金錢
        /// </summary>
        private void SetupDefaultBuyPrice()
        {
            if (mData.HasSellInfo)
            {
                // Only the first sell entry is used; its currency picks both the icon and the
                // price field shown, and any other currency leaves the text unchanged.
                var info = mData.Sellinfos[0];
                ExtraIcon.gameObject.SetActive(true);
                ExtraIcon.enabled = ExtraInfo.enabled = true;
                ExtraIcon.sprite = SpriteSheet.GetSprite(Ixvirex.Lobby.GetCurrencySpriteName(info.Currency));
                switch (info.Currency)
                {
                    case Currency.Diamond:
                        ExtraInfo.text = info.PriceDiamond.ToString();
                        break;
                    case Currency.Gold:
                        ExtraInfo.text = info.PriceGold.ToString();
                        break;
                    case Currency.Cash:
                        ExtraInfo.text = info.PriceCash.ToString();
                        break;
                }
            }
            else if (mData.FreeCD > 0)
            {
                // Free chest slot: no currency icon, and the text is set here only once the
                // cooldown is over; otherwise Update writes the remaining time.
                ExtraIcon.gameObject.SetActive(false);
                ExtraInfo.enabled = true;
                if (mData.IsCDOver)
                {
                    ExtraInfo.text = Localization.Get("介面文字/免費寶箱");
                }
            }
            else
            {
                // Neither priced nor free: the icon and the text are both hidden.
                ExtraIcon.enabled = false;
                ExtraInfo.enabled = false;
            }
        }

        /// <summary>
        /// 設定左上角Tag
        /// </summary>
        private void SetupCellTag()
        {
            // An onlyone tag with no remaining stock hides the tag; Tag must be non-null because
            // Equals is called on it.
            if (mData.Tag.Equals("onlyone") && mData.LimitedNum <= 0)
            {
                SellTagImage.enabled = false;
                SellTagText.text = string.Empty;
            }
            else
            {
                Sprite sprite = Ixvirex.Lobby.GetTagSprite(mData.Tag);
                if (sprite != null)
                {
                    SellTagImage.enabled = true;
                    SellTagImage.sprite = sprite;
                    // The tag image is resized to the sprite's own rect size.
                    SellTagImage.rectTransform.SetWidth(SellTagImage.sprite.rect.width);
                    SellTagImage.rectTransform.SetHeight(SellTagImage.sprite.rect.height);
                }
                else
                {
                    // A tag with no matching sprite hides the tag.
                    SellTagImage.enabled = false;
                    SellTagText.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// 設定基本物品顯示
        /// </summary>
        private void RefreshContent()
        {
            BackgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(mData.Rank);
            WeaponRankImage.enabled = false;
            ItemNameText.alignment = TextAnchor.LowerCenter;
            // Detail takes priority over CashDetail; an ICON圖號 of 12 loads pic/item/12.
            if (mData.Detail != null)
            {
                ItemNameText.text = Localization.Utility.GetItemName(mData.Detail);
                string path = string.Format("pic/item/{0}", mData.Detail.ICON圖號);
                mIconLoader.Load(path);
                ItemIconImage.color = Color.white;
                // The rank badge shows only for a Detail whose 品級 is above zero; every other case
                // keeps it disabled from above.
                if (mData.Detail.品級 > 0)
                {
                    WeaponRankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(mData.Detail.品級);
                    WeaponRankImage.enabled = true;
                }
            }
            else if (mData.CashDetail != null)
            {
                // Cash items take their name from a localization key built from CashDetail.Id.
                string text = string.Format("特權介面/{0}", mData.CashDetail.Id);
                ItemNameText.text = Localization.Get(text);
                string path = string.Format("pic/item/{0}", mData.CashDetail.IconPath);
                mIconLoader.Load(path);
                ItemIconImage.color = Color.white;
            }
            else
            {
                // With neither detail, the icon is hidden.
                ItemNameText.name = mData.ID;
                ItemIconImage.enabled = false;
            }
        }

        /// <summary>
        /// 被選取時顯示不同的邊框
        /// </summary>
        private void SetCellFrameSelected()
        {
            // Because mIsSelected starts false, an unselected first bind changes nothing and keeps
            // the prefab's border.
            if (mData.Selected != mIsSelected)
            {
                mIsSelected = mData.Selected;
                if (mIsSelected)
                {
                    BorderImage.sprite = SpriteSheet.GetSprite("pic_white_on");
                    BorderImage.color = Color.white;
                    BorderImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_SELECTED_SIZE;
                }
                else
                {
                    BorderImage.sprite = SpriteSheet.GetSprite("empty");
                    BorderImage.color = Ixvirex.Lobby.BORDER_COLOR;
                    BorderImage.rectTransform.sizeDelta = Ixvirex.Lobby.CELL_UNSELECTED_SIZE;
                }
            }
        }
        #endregion
        public void Update()
        {
            if (mData == null)
                return;

            // The countdown runs only for slots flagged as a free countdown.
            if (mData.IsFreeCountDown)
            {
                // For example, CDUntil 1000 and NowUnixTime 940 give 60, which is shown through
                // GetNormalizedTimeText.
                double left = mData.CDUntil - ClientData.Instance.NowUnixTime;
                // Only a negative remainder ends the countdown; exactly 0 still shows as time
                // text.
                if (left < 0)
                {
                    left = 0;
                    mData.IsCDOver = true;
                    ExtraInfo.text = Localization.Get("介面文字/免費寶箱");
                    // Marks the cooldown over and adds one to the client's count of finished free
                    // chests.
                    ClientData.Instance.AddFreeChestFinishCount(1);
                }
                else
                {
                    ExtraInfo.text = Utility.GetNormalizedTimeText((int)left);
                }
            }
        }
    }
}
