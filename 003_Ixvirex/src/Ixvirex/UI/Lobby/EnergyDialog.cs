/*
 * Stamina purchase dialog with two modes picked by the first Show argument: ConfirmBuy asks to
 * spend diamonds for stamina and sends a buy_stamina socket request on confirm, and E0014 shows a
 * notice that only closes. Show runs as a coroutine that fills the texts and then opens the base
 * dialog. The cost and stamina amounts live in fields, so the E0014 text reuses the numbers from
 * the last ConfirmBuy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
    public class EnergyDialog : FullScreenDialog
    {
        public enum emEnergyDialog
        {
            None,
            ConfirmBuy,
            E0014,
        };
        // serialize field
        [SerializeField] protected Text m_TitleText;
        [SerializeField] protected Text m_ContentText;
        [SerializeField] protected Image m_DiamondImage;

        // member field
        emEnergyDialog mDialogStatus; // must have initial value

        int mGetAP;
        int mCostDiamond;

        protected override void Awake()
        {
            base.Awake();
            // The base ConfirmButton_OnClick hides the dialog first and then calls this, so the
            // request is sent after the window closes.
            Event_Confirm = OnEvent_Confirm;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Event_Confirm = null;
        }


        public override void Show(params object[] args)
        {
            StartCoroutine(Show_co(args));
        }


        System.Collections.IEnumerator Show_co(params object[] args)
        {
            // Reset on every Show so OnEvent_Confirm does nothing unless one of the two modes
            // below is chosen; for E0014 the status is set only after the wait.
            mDialogStatus = emEnergyDialog.None;

            // With no arguments the coroutine ends without calling base.Show, so nothing appears.
            if (args == null || args.Length < 1)
                yield break;

            switch ((emEnergyDialog)args[0])
            {
                case emEnergyDialog.ConfirmBuy:
                    mDialogStatus = emEnergyDialog.ConfirmBuy;
                    // Expects args as (ConfirmBuy, cost, stamina) with boxed ints; e.g.
                    // (ConfirmBuy, 50, 120) formats the stamina text with 120 and sets the confirm
                    // title to "      x50" next to the diamond icon.
                    mCostDiamond = (int)args[1];
                    mGetAP = (int)args[2];

                    m_TitleText.text = Localization.Get("購買體力/介面訊息01");
                    m_ContentText.text = string.Format("<color=#ffffffff><size=40>{0}</size></color><color=#FFB400><size=72>{1}</size></color>", Localization.Get("購買體力/介面訊息02"), string.Format(Localization.Get("購買體力/介面訊息03"), mGetAP));

                    m_ConfirmTitle.text = string.Format("      x{0}", mCostDiamond);
                    m_DiamondImage.gameObject.SetActive(true);
                    break;
                case emEnergyDialog.E0014:
                    // Waits half a second before filling the texts and showing the dialog.
                    yield return new WaitForSeconds(0.5f);
                    mDialogStatus = emEnergyDialog.E0014;
                    m_TitleText.text = Localization.Get("購買體力/介面訊息04");
                    m_ContentText.text = string.Format("<color=#ffffffff><size=40>{0}</size></color><color=#FFB400><size=72>{1}</size></color>", string.Format(Localization.Get("購買體力/介面訊息05"), mGetAP), string.Format(Localization.Get("購買體力/介面訊息06"), mCostDiamond));
                    m_ConfirmTitle.text = Localization.Get("lobby/道具拆分/介面訊息01");
                    m_DiamondImage.gameObject.SetActive(false);
                    break;
            }

            base.Show(args);

        }

        void OnEvent_Confirm()
        {
            switch (mDialogStatus)
            {
                case emEnergyDialog.ConfirmBuy:
                    string szSocketReqFuncName = "buy_stamina";
                    var request = SocketRequestFactory.Create(SocketReqMode.Default, szSocketReqFuncName);
                    request.SetContent(string.Empty);
                    request.Send();
                    break;
                case emEnergyDialog.E0014:
                    // 領了所有體力
                    Hide();
                    break;
            }
        }
    }
}
