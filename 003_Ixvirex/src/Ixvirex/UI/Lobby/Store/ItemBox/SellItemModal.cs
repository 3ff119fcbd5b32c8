/*
 * Confirmation dialog for selling part or all of an item stack. Show takes an ItemSellInfo, fills
 * in the name, icon and rank background, and starts the quantity at the maximum. The plus, minus
 * and max buttons keep mNowSellCount between 1 and MaxCount, and each one calls UpdateSellInfo to
 * redraw the count and total price. Confirming sends a sell_item request carrying the backpack id
 * and the chosen count.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.UI.Lobby.Store.ItemBox
{
    public class SellItemModal : FullScreenDialog
    {
        [SerializeField] RawImage m_ItemImage;
        [SerializeField] Image m_BgImage;
        [SerializeField] Text m_ItemNameText;
        [SerializeField] SellAdjust m_SellAdj;
        [SerializeField] Text m_SellText;
        [SerializeField] Text m_SellPrice;

        private IconLoader mIconLoader;

        /// <summary>
        /// Quantity to sell; the adjust buttons keep it between 1 and mSellInfo.MaxCount.
        /// </summary>
        private int mNowSellCount = 1;
        private ItemSellInfo mSellInfo = new ItemSellInfo();

        private SellData mSellData = new SellData();


        protected override void Awake()
        {
            base.Awake();
            m_ConfirmTitle.text = Localization.Get("軍械庫/介面訊息12");
            m_SellText.text = Localization.Get("軍械庫/介面訊息15", "出售總價") + ":";
            mIconLoader = new IconLoader(m_ItemImage, this);

            // add listeners
            m_SellAdj.AdjPlus.onClick.AddListener(AdjPlus);
            m_SellAdj.AdjMinus.onClick.AddListener(AdjMinus);
            m_SellAdj.AdjMax.onClick.AddListener(AdjMax);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears every listener on the confirm and adjust buttons, not only the ones added in
            // Awake.
            m_ConfirmButton.onClick.RemoveAllListeners();
            m_SellAdj.AdjPlus.onClick.RemoveAllListeners();
            m_SellAdj.AdjMinus.onClick.RemoveAllListeners();
            m_SellAdj.AdjMax.onClick.RemoveAllListeners();
        }

        public override void Show(params object[] args)
        {
            base.Show(args);
            // A missing first argument, or one that is not an ItemSellInfo, ends in the catch and
            // is only logged, so the previous info stays on screen.
            try
            {
                mSellInfo = (ItemSellInfo)args[0];
                mIconLoader.Load(mSellInfo.ItemIconPath);
                m_ItemNameText.text = mSellInfo.ItemName;
                m_BgImage.sprite = Ixvirex.Lobby.GetBGRankSprite(mSellInfo.Rank);

                // Selling defaults to the whole stack.
                mNowSellCount = mSellInfo.MaxCount;
                UpdateSellInfo();
            }
            catch (System.Exception exc)
            {
                DebugHelper.LogException(exc);
            }
        }

        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();

            mSellData.id = mSellInfo.BackPackID;
            // The count goes out as a string, matching SellData's field type.
            mSellData.item_num = mNowSellCount.ToString();
            string jsonPacket = JsonTools.ToJson(mSellData);
            string content = string.Format("sell_item {0}", jsonPacket);
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, content);
            request.SetContent(string.Empty);
            request.Send();
        }

        private void UpdateSellInfo()
        {
            m_SellAdj.SellCount.text = mNowSellCount.ToString();
            // Total is count times unit price; 3 items at 50 each show 150.
            m_SellPrice.text = (mNowSellCount * mSellInfo.PerSellPrice).ToString();
        }

        #region slider button action
        private void AdjPlus()
        {
            ++mNowSellCount;
            // Clamp to MaxCount so repeated presses stop at the stack size.
            if (mNowSellCount > mSellInfo.MaxCount)
            {
                mNowSellCount = mSellInfo.MaxCount;
            }
            UpdateSellInfo();
        }
        private void AdjMinus()
        {
            --mNowSellCount;
            // Floor at one item; pressing minus at 1 leaves it at 1.
            if (mNowSellCount < 1)
            {
                mNowSellCount = 1;
            }
            UpdateSellInfo();
        }
        private void AdjMax()
        {
            mNowSellCount = mSellInfo.MaxCount;
            UpdateSellInfo();
        }
        #endregion

        // inner class

        [System.Serializable]
        private class SellAdjust
        {
            public Button AdjPlus;
            public Button AdjMinus;
            public Button AdjMax;
            public Text SellCount;
        }

        /// <summary>
        /// JSON body of the sell_item request; both fields are serialized as strings.
        /// </summary>
        [System.Serializable]
        private class SellData
        {
            public string id;
            public string item_num;
        }
    }
}
