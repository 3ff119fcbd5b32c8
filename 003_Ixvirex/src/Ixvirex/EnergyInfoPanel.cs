/*
 * Shows the player's current and maximum stamina and the backpack count of item "80005" in the
 * lobby top bar, and sends a stamina purchase request when the buy button is clicked. Awake
 * subscribes to the stamina and backpack update events, and OnDestroy removes those same handlers.
 * Show and Hide switch the canvas and the button's interactability together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [AddComponentMenu("GunsRush/UI/Lobby/TopInfo/EnergyInfoPanel")]
    public class EnergyInfoPanel : PanelEx
    {
        #region Inspector
        [SerializeField]
        private Text m_EnergyText = null;
        [SerializeField]
        private Text m_TicketText = null;
        [SerializeField]
        private Button m_BuyEnergyButton = null;
        #endregion

        protected override void Awake()
        {
            ClientData.Instance.UserData.OnStaminaUpdated += OnStaminaUpdated;
            ClientData.Instance.OnBackpackUpdate += OnBackpackUpdate;
            // Both handlers run once here so the texts hold current values before the first event
            // fires.
            OnStaminaUpdated();
            OnBackpackUpdate();
            this.m_BuyEnergyButton.onClick.AddListener(OnBuyEnergy);
            base.Awake();
        }

        protected override void OnDestroy()
        {
            ClientData.Instance.UserData.OnStaminaUpdated -= OnStaminaUpdated;
            ClientData.Instance.OnBackpackUpdate -= OnBackpackUpdate;
            // This clears every listener on the button, not only OnBuyEnergy.
            this.m_BuyEnergyButton.onClick.RemoveAllListeners();
            base.OnDestroy();
        }

        void OnStaminaUpdated()
        {
            var userData = ClientData.Instance.UserData;
            // With CurrentStamina 30 and MaxStamina 50 the text reads "30/50".
            m_EnergyText.text = string.Format("{0}/{1}", userData.CurrentStamina, userData.MaxStamina);
        }

        void OnBackpackUpdate()
        {
            this.m_TicketText.text = ClientData.Instance.GetItemCountInBackpack("80005").ToString();
        }

        private void OnBuyEnergy()
        {
            string cmd = "buy_stamina_ask";
            ISocketRequest request = SocketRequestFactory.Create(SocketReqMode.Default, cmd);
            // The request carries an empty content string.
            request.SetContent(string.Empty);
            request.Send();
        }

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
            m_BuyEnergyButton.interactable = true;
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
            m_BuyEnergyButton.interactable = false;
        }
    }
}
