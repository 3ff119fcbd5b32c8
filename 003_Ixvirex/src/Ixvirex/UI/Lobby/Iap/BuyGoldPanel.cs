/*
 * Shows a dialog that trades diamonds for gold. Show subscribes to the two ClientData gold events
 * and asks the server for the offer with buy_gamoney_ask. The reply fills in the diamond cost and
 * gold amount and decides whether the confirm button buys or sends the player to the top-up page.
 * Buying sends buy_gamoney, and once the success message is closed the offer is requested again.
 * Hide removes both subscriptions, so replies update the panel only between Show and Hide.
 */
using Ixvirex.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Iap
{
    /// <summary>
    /// 購買金幣
    /// </summary>
    [AddComponentMenu("GunsRush/UI/Lobby/Iap/BuyGoldPanel")]
    public class BuyGoldPanel : PanelEx
    {
        #region Inspector

        /// <summary>購買金幣</summary>
        [SerializeField]
        private UnityEngine.UI.Text m_TitleText = null;

        /// <summary>獎勵將會直接發送到您的遊戲帳號</summary>
        [SerializeField]
        private UnityEngine.UI.Text m_MessageText = null;

        /// <summary>鑽石圖示</summary>
        [SerializeField]
        private UnityEngine.UI.RawImage m_DiamondImage = null;

        /// <summary>金幣圖示</summary>
        [SerializeField]
        private UnityEngine.UI.RawImage m_GoldImage = null;

        /// <summary>鑽石</summary>
        [SerializeField]
        private UnityEngine.UI.Text m_DiamondText = null;

        /// <summary>金幣</summary>
        [SerializeField]
        private UnityEngine.UI.Text m_GoldText = null;

        /// <summary>
        /// Handed with the panel's canvas to the show tween in Awake.
        /// </summary>
        [SerializeField]
        protected CanvasGroup m_CanvasGroup = null;

        [SerializeField]
        protected Image m_BackgroundImage = null;

        [SerializeField]
        protected Image m_WindowBgImage = null;

        [SerializeField]
        protected Button m_ConfirmButton = null;

        /// <summary>
        /// Its label switches between the confirm text and the top-up text, depending on whether
        /// the player has enough diamonds.
        /// </summary>
        [SerializeField]
        protected Text m_ConfirmButtonText = null;

        [SerializeField]
        protected RectTransform m_Content = null;

        #endregion Inspector

        /// <summary>[按鈕.確認]字串</summary>
        private string mBuyText = string.Empty;

        /// <summary>[按鈕.確認]字串</summary>
        private string mIapText = string.Empty;

        /// <summary>是否足夠購買</summary>
        private bool mEnoughBuy = true;

        /// <summary>
        /// Animates the background, window and content on show and hide; it is built in Awake, so
        /// Show and Hide rely on Awake having run.
        /// </summary>
        private DialogPageTweener mShowTween;

        protected override void Awake()
        {
            base.Awake();

            mShowTween = new DialogPageTweener(m_BackgroundImage, m_WindowBgImage.rectTransform, m_Content, 0.2f);
            mShowTween.Init(m_Canvas, m_CanvasGroup);

            // The listener added here is removed in OnDestroy.
            m_ConfirmButton.onClick.AddListener(ConfirmButton_OnClick);

            // Both labels are fetched once here; Socket_BuyGoldAsk picks one for each offer.
            mBuyText = Localization.Get("介面文字/確認");
            mIapText = Localization.Get("標題/儲值");
            m_ConfirmButtonText.text = mBuyText;

            m_TitleText.text = Localization.Get("購買金幣/介面訊息01");
            m_MessageText.text = Localization.Get("購買金幣/介面訊息02");
        }

        protected override void Start()
        {
            base.Start();
            // The icons load in a coroutine, so the panel works while the bundles arrive.
            StartCoroutine(LoadIcon());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_ConfirmButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Reply to buy_gamoney_ask: ret 1 carries the gold amount and its diamond price; any other
        /// value carries an error message.
        /// </summary>
        private void Socket_BuyGoldAsk(int ret, int coin, int diamond, string msg)
        {
            LobbyModal.Instance.LoadingModal.Hide();

            if (ret == 1)
            {
                m_DiamondText.text = string.Format("x{0}", diamond);
                m_GoldText.text = string.Format("x{0}", coin);

                // Example: with 50 diamonds and a price of 30 the button turns black and buys;
                // with a price of 80 it turns yellow and opens the top-up page.
                mEnoughBuy = ClientData.Instance.Diamond >= diamond;
                if (mEnoughBuy)
                {
                    Ixvirex.Lobby.SetBlackButton(m_ConfirmButtonText, m_ConfirmButton.image);
                    m_ConfirmButtonText.text = mBuyText;
                }
                else
                {
                    Ixvirex.Lobby.SetYellowButton(m_ConfirmButtonText, m_ConfirmButton.image);
                    m_ConfirmButtonText.text = mIapText;
                }
            }
            else
            {
                // A failed offer blocks buying and returns the lobby to the main page once the
                // error is dismissed.
                mEnoughBuy = false;
                ErrorHandler.ShowError(msg).Event_OnDone += (e) =>
                {
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Main);
                };
            }
        }

        private void Socket_BuyGold(int ret, string msg)
        {
            LobbyModal.Instance.LoadingModal.Hide();

            if (ret == 1)
            {
                // Attached to both confirm and cancel, so closing the message either way runs the
                // handler, which then detaches both.
                LobbyModal.Instance.SystemMessageDialog.Event_Confirm += SystemMessageDialog_OnBuyGold;
                LobbyModal.Instance.SystemMessageDialog.Event_Cancel += SystemMessageDialog_OnBuyGold;
                LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get("介面文字/訊息"), Localization.Get("商店/購買成功"));
            }
            else
            {
                ErrorHandler.ShowError(msg);
            }
        }

        /// <summary>顯示訊息對話框 => 顯示失敗</summary>
        private void SystemMessageDialog_OnShowError()
        {
            LobbyModal.Instance.SystemMessageDialog.Event_Confirm -= SystemMessageDialog_OnShowError;
            LobbyModal.Instance.SystemMessageDialog.Event_Cancel -= SystemMessageDialog_OnShowError;

            this.Hide();
        }

        /// <summary>顯示訊息對話框 => 購買金幣</summary>
        private void SystemMessageDialog_OnBuyGold()
        {
            LobbyModal.Instance.SystemMessageDialog.Event_Confirm -= SystemMessageDialog_OnBuyGold;
            LobbyModal.Instance.SystemMessageDialog.Event_Cancel -= SystemMessageDialog_OnBuyGold;

            LobbyModal.Instance.LoadingModal.Show(Localization.Get("購買金幣/介面訊息03"));

            // Asks for the offer again, so Socket_BuyGoldAsk recomputes the button from the
            // current diamond count.
            SocketRequestFactory.Create(SocketReqMode.Background, "buy_gamoney_ask").Send();
        }

        public override void Show(params object[] args)
        {
            mShowTween.Show();

            // These subscriptions live only between Show and Hide.
            ClientData.Instance.Socket_BuyGaMoney += Socket_BuyGold;
            ClientData.Instance.Socket_BuyGaMoneyAsk += Socket_BuyGoldAsk;

            ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Default, "buy_gamoney_ask");
            socketReq.SetContent(Localization.Get("購買金幣/介面訊息03"));
            socketReq.Send();
        }

        public override void Hide()
        {
            mShowTween.Hide();

            ClientData.Instance.Socket_BuyGaMoney -= Socket_BuyGold;
            ClientData.Instance.Socket_BuyGaMoneyAsk -= Socket_BuyGoldAsk;
        }

        private void ConfirmButton_OnClick()
        {
            // With enough diamonds this sends buy_gamoney; otherwise the lobby switches to the Iap
            // page with argument 1.
            if (mEnoughBuy)
            {
                ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Default, "buy_gamoney");
                socketReq.SetContent(Localization.Get("購買金幣/介面訊息04"));
                socketReq.Send();
            }
            else
                Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
        }

        /// <summary>加載圖片符件</summary>
        private System.Collections.IEnumerator LoadIcon()
        {
            // The diamond icon and then the gold icon load one after the other; each waits for its
            // bundle unit before its texture is set.
            LoadBundleIconUnit unit = AssetManUtility.LoadIconFromBundle(string.Format("pic/item/item_001")/*鑽石名稱*/);
            yield return unit.Wait();
            m_DiamondImage.texture = unit.Texture;

            unit = AssetManUtility.LoadIconFromBundle(string.Format("pic/item/item_002")/*金幣名稱*/);
            yield return unit.Wait();
            m_GoldImage.texture = unit.Texture;
        }
    }
}
