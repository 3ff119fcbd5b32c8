/*
 * Store landing page with chest, consumable and sell buttons that slide into place when the page
 * is shown. Awake wires up the buttons and subscribes to the free-chest event. It also builds one
 * tweener that moves each button up from 624 units below its rest position and fades the panel in.
 * Show and Hide just run that tweener, and Show also refreshes the free chest badge, which the
 * event refreshes again later. Each button switches the lobby to another store page.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.UI.Lobby.Store
{
    [AddComponentMenu("GunsRush/UI/Lobby/Store/StoreCategoryPanel")]
    public class StoreCategoryPanel : PanelEx
    {
        private const float BOTTOM_BUTTON_Y = -195.0f;
        private const float TOP_BUTTON_Y = -176.0f;
        // 上下按鈕的距離是624. 因此消耗品基本定為-195, 寶箱的Y位置在-176 (已經 + 624)
        private const float BUTTON_Y_OFFSET = 624.0f;

        [SerializeField] CanvasGroup m_CanvasGroup;
        [SerializeField] Button m_ChestButton;
        [SerializeField] Button m_ConsumableButton;
        [SerializeField] Button m_SellItemButton;
        [SerializeField] GameObject m_FreeChestCountRoot;
        [SerializeField] Text m_FreeChestCountText;
        [SerializeField] Text[] m_CategoryTexts;

        private RectTransform mChestButtonTransform;
        private RectTransform mConsumableButtonTransform;
        private RectTransform mSellItemButtonTransform;

        /// <summary>
        /// Drives both the show and hide animation; it is built once in Awake.
        /// </summary>
        private LobbyPageTweener mShowTweener;

        protected override void Awake()
        {
            base.Awake();

            m_ChestButton.onClick.AddListener(ChestButton_OnClick);
            m_ConsumableButton.onClick.AddListener(ConsumablesButton_OnClick);
            m_SellItemButton.onClick.AddListener(SellItemButton_OnClick);

            mChestButtonTransform = m_ChestButton.GetComponent<RectTransform>();
            mConsumableButtonTransform = m_ConsumableButton.GetComponent<RectTransform>();
            mSellItemButtonTransform = m_SellItemButton.GetComponent<RectTransform>();

            // The event is reached through the type name, so the matching unsubscribe in OnDestroy
            // is what stops calls into a destroyed panel.
            LobbyEventDispatcher.Event_ConsumeFreeChest += Event_ConsumeFreeChest;

            mShowTweener = new LobbyPageTweener(0.4f);
            // Chest button rises from -800 (-176 - 624) to -176.
            mShowTweener.AddTweenPosY(mChestButtonTransform, TOP_BUTTON_Y - BUTTON_Y_OFFSET, TOP_BUTTON_Y);
            // Lower buttons travel from -819 to -195 and receive an extra 0.1 and 0.12 argument
            // that the chest button does not.
            mShowTweener.AddTweenPosY(mConsumableButtonTransform, BOTTOM_BUTTON_Y - BUTTON_Y_OFFSET, BOTTOM_BUTTON_Y, 0.1f);
            mShowTweener.AddTweenPosY(mSellItemButtonTransform, BOTTOM_BUTTON_Y - BUTTON_Y_OFFSET, BOTTOM_BUTTON_Y, 0.12f);
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            // Init follows every Add and Append call and must run before the first Show.
            mShowTweener.Init();
        }

        protected override void Start()
        {
            base.Start();
            // Indexes 0 to 5 are assigned, so the array needs at least six entries in this order.
            m_CategoryTexts[0].text = Localization.Get("商店/寶箱");
            m_CategoryTexts[1].text = Localization.Get("商店/寶箱說明");
            m_CategoryTexts[2].text = Localization.Get("商店/消耗品");
            m_CategoryTexts[3].text = Localization.Get("商店/消耗品說明");
            m_CategoryTexts[4].text = Localization.Get("軍械庫/介面訊息01");
            m_CategoryTexts[5].text = Localization.Get("軍械庫/介面訊息02");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_ChestButton.onClick.RemoveListener(ChestButton_OnClick);
            m_ConsumableButton.onClick.RemoveListener(ConsumablesButton_OnClick);
            m_SellItemButton.onClick.RemoveListener(SellItemButton_OnClick);

            LobbyEventDispatcher.Event_ConsumeFreeChest -= Event_ConsumeFreeChest;
        }

        public override void Show(params object[] args)
        {
            mShowTweener.Show();
            UpdateFreeChestCount();

            BeginnerGuideMain.Show(LobbyPage.Store);
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }

        private void UpdateFreeChestCount()
        {
            // The badge is hidden when the count is zero; a count of 2 shows "2".
            m_FreeChestCountRoot.SetActive(ClientData.Instance.FreeChestCDOverCount > 0);
            m_FreeChestCountText.text = ClientData.Instance.FreeChestCDOverCount.ToString();
        }

        #region UIButton Action
        private void ChestButton_OnClick()
        {
            // Opens the mall page filtered to chests and retitles the lobby header.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Chests);
            Ixvirex.Lobby.Instance.SetTitleText(Localization.Get("標題/購買寶箱"));
        }

        private void ConsumablesButton_OnClick()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreMallItem, StoreCategory.Consumables);
            Ixvirex.Lobby.Instance.SetTitleText(Localization.Get("標題/購買消耗品"));
        }

        private void SellItemButton_OnClick()
        {
            // The sell page is opened with no category argument.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.StoreItemSell);
        }
        #endregion

        #region Event
        private void Event_ConsumeFreeChest()
        {
            // Redraws the badge whenever the dispatcher raises the free chest event.
            UpdateFreeChestCount();
        }
        #endregion
    }
}
