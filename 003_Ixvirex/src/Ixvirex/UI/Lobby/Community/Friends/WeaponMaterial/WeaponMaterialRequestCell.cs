/*
 * Shows one row of a scrolling list of item requests from other players: level, nickname, item
 * icon with rank art, progress toward the requested amount, and a support button. The owning list
 * calls InitIconLoader once, then UpdateCell (or the scroller calls RefreshCellView) to redraw
 * from RequestData. Pressing the icon opens the item detail dialog. Pressing support raises
 * OnSupportButtonClicked with the scroller's dataIndex, so the listener knows which row was
 * chosen.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Ixvirex;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialRequestCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// Raised with this cell's dataIndex and its current RequestData, and only while
        /// RequestData is set.
        /// </summary>
        public event Action<int, WeaponMaterialRequestData> OnSupportButtonClicked;

        [SerializeField]
        private Button m_IconButton;
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private Image m_BackgroundImage, m_RankImage;
        [SerializeField]
        private Text m_Level, m_Nickname;
        [SerializeField]
        private Slider m_RequestAmountSlider;
        [SerializeField]
        private Image m_RequestAmountSliderForegroundImage;
        [SerializeField]
        private Text m_RequestAmount;
        [SerializeField]
        private Button m_SupportButton;
        [SerializeField]
        private Text m_SupportButtonText;

        /// <summary>
        /// Created once by InitIconLoader; RefreshCellView uses it whenever the item id resolves,
        /// so InitIconLoader must run before the first update with a known item.
        /// </summary>
        private IconLoader mIconLoader;

        public WeaponMaterialRequestData RequestData { get; private set; }
        public RawImage Icon { get { return m_Icon; } }

		private void Start()
        {
            // 道具 icon 的按鈕點擊
            m_IconButton.onClick.AddListener(() =>
            {
                if (RequestData != null && !string.IsNullOrEmpty(RequestData.ItemId))
                {
                    // 打開道具詳細介面
                    LobbyModal.Instance.ItemDetailDialog.Show(RequestData.ItemId);
                }
            });

            // 點擊支援索取物品的按鈕
            m_SupportButton.onClick.AddListener(() =>
            {
                if (OnSupportButtonClicked != null && RequestData != null)
                {
                    // dataIndex is the slot the scroller last assigned to this cell, so a recycled
                    // cell reports the row it shows now.
                    OnSupportButtonClicked(this.dataIndex, RequestData);
                }
            });
            m_SupportButtonText.text = Localization.Get("好友求碎片/訊息3", "支援他");
        }

        public void InitIconLoader(MonoBehaviour monoBehaviour)
        {
            // Later calls keep the first loader, even if a different behaviour is passed.
            if (mIconLoader == null)
            {
                mIconLoader = new IconLoader(m_Icon, monoBehaviour);
            }
        }

        public void UpdateCell(WeaponMaterialRequestData data)
        {
            this.RequestData = data;
            RefreshCellView();
        }

        public override void RefreshCellView()
        {
            m_Level.text = string.Format("Lv.{0}", RequestData.Level);
            m_Nickname.text = RequestData.Nickname;
            // Amount is read as a pair of current and target counts; support stays clickable while
            // the request is unfilled, e.g. {3,10} enables it and {10,10} disables it.
            m_SupportButton.interactable = RequestData.Amount[0] < RequestData.Amount[1];

            int haveCount = ClientData.Instance.GetItemCountInBackpack(RequestData.ItemId);
            // The yellow style needs both at least one of the item in the local backpack and
            // Support[0] below Support[1]; otherwise the button is black, whether or not it is
            // interactable.
            if (haveCount > 0 && RequestData.Support[0] < RequestData.Support[1])
            {
                Ixvirex.Lobby.SetYellowButton(m_SupportButtonText, m_SupportButton.image);
            }
            else
            {
                Ixvirex.Lobby.SetBlackButton(m_SupportButtonText, m_SupportButton.image);
            }

            // An empty id or one missing from the item table hides the icon, rank art, background
            // and progress slider, leaving only level, nickname and the button.
            if (string.IsNullOrEmpty(RequestData.ItemId) || !Data.Item.rawData.ContainsKey(RequestData.ItemId))
            {
                m_IconButton.enabled = false;
                m_Icon.enabled = false;
                m_RankImage.enabled = false;
                m_BackgroundImage.enabled = false;
                m_RequestAmountSlider.gameObject.SetActive(false);
            }
            else
            {
                Data_Item itemData = Data.Item[RequestData.ItemId];
                m_IconButton.enabled = true;
                m_Icon.enabled = true;
                mIconLoader.Load(string.Format("pic/item/{0}", itemData.ICON圖號), string.Empty);

                m_BackgroundImage.enabled = true;
                m_BackgroundImage.sprite = Ixvirex.Lobby.GetBGRankSprite(itemData.品級);

                m_RankImage.enabled = true;
                m_RankImage.sprite = Ixvirex.Lobby.GetWeaponRankSprite(itemData.品級);

                m_RequestAmountSlider.gameObject.SetActive(true);
                // Fill fraction, e.g. Amount {3,10} gives 0.3, and the text below reads "3/10"
                // followed by the localized owned count.
                m_RequestAmountSlider.value = ((float)RequestData.Amount[0]) / ((float)RequestData.Amount[1]);
                m_RequestAmountSliderForegroundImage.color = Ixvirex.Lobby.GetRankColor(itemData.品級);
                m_RequestAmount.text = string.Format("{0}/{1} {2}", RequestData.Amount[0], RequestData.Amount[1],
                                                     string.Format(Localization.Get("好友求碎片/訊息9", "擁有:{0}"), haveCount));
            }
        }
    }
}
