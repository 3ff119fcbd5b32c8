/*
 * Shows the diamond and gold amounts, and its two buttons switch the lobby to purchase pages.
 * Awake wires the buttons and the OnMoneyUpdated event and then refreshes once. OnDestroy removes
 * exactly those listeners and that handler. Each refresh, including the first one from Awake, also
 * logs the diamond count through GoogleAnalyticsHelper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    /// <summary>
    /// diamond = ###, gold = ###, point= ##/##(outter panel)
    /// </summary>
    [AddComponentMenu("GunsRush/UI/Lobby/TopInfo/MoneyInfoPanel")]
    public class MoneyInfoPanel : PanelEx
    {
        [SerializeField]
        private Text m_DiamondText = null;
        [SerializeField]
        private Text m_GoldText = null;
        [SerializeField]
        private Button m_DiamondButton = null;
        [SerializeField]
        private Button m_GoldButton = null;

        protected override void Awake()
        {
            m_DiamondButton.onClick.AddListener(this.DiamondButton_OnClick);
            m_GoldButton.onClick.AddListener(GoldButton_OnClick);
            ClientData.Instance.UserData.OnMoneyUpdated += UpdateMoney;
            UpdateMoney();
        }

        protected override void OnDestroy()
        {
            m_DiamondButton.onClick.RemoveListener(this.DiamondButton_OnClick);
            m_GoldButton.onClick.RemoveListener(GoldButton_OnClick);
            ClientData.Instance.UserData.OnMoneyUpdated -= UpdateMoney;
        }

        private void UpdateMoney()
        {
            GoogleAnalyticsHelper.LogDiamond(ClientData.Instance.Diamond);
            m_DiamondText.text = ConvertNum(ClientData.Instance.Diamond);
            m_GoldText.text = ConvertNum(ClientData.Instance.Gold);
        }

        /// <summary>
        /// Values of 100000000 or more are capped for display. For example, 123456789 shows
        /// "99999999+", while 99999999 shows as is.
        /// </summary>
        string ConvertNum(int _value)
        {
            if (_value >= 100000000)
            {
                return "99999999+";
            }

            return _value.ToString();
        }

        private void DiamondButton_OnClick()
        {
            // The diamond button opens the Iap page with the extra argument 1. The gold button
            // opens IapDiamondToGold with no argument.
            Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
        }

        private void GoldButton_OnClick()
        {
            Lobby.Instance.SwitchPage(LobbyPage.IapDiamondToGold);
        }

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
        }
    }
}
