/*
 * Asks the player to resume an unfinished Google Play purchase: Show stores the pending purchase
 * string passed as args[0], and confirming sends it back to the server as iapp_bill_consume while
 * a loading modal is shown.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Iap
{
    public class GoogleIabDialog : IapDialog
    {
        private string mPendingCommand;

        protected override void Awake()
        {
            base.Awake();

            m_TitleText.text = Localization.Get("介面文字/儲值訊息", "訊息");
            m_ContentText.text = Localization.Get("介面文字/儲值提示", "您有上次未完成的交易，按下確定後將繼續。");

            mPendingCommand = string.Empty;
        }

        public override void Show(params object[] args)
        {
            try
            {
                // A missing argument or a non-string argument is swallowed: the dialog stays
                // hidden and the previous command is kept.
                mPendingCommand = (string)args[0];

                mShowTween.Show();
            }
            catch (System.Exception e)
            {
            }
        }

        public override void Hide()
        {
            mShowTween.Hide();
        }

        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"));
            var socketReq = SocketRequestFactory.Create(SocketReqMode.Background, string.Format("iapp_bill_consume {0}", mPendingCommand));
            socketReq.Send();
        }
    }
}
