/*
 * Sends the command and shows the loading modal; when it times out, the modal is only hidden, with
 * no retry dialog and no cancel callback.
 */
using Ixvirex.UI.Lobby;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI
{
    class OneShotReq : RequestBase
    {
        public OneShotReq(string _cmd) : 
            base(_cmd)
        { }

        public override void ConfirmHandler()
        {
            base.ConfirmHandler();

            LoadingModal loadingUI = mCurrentLoadingModel;
            if (loadingUI != null)
            {
                loadingUI.Show(Msg, Timeout, new UnityAction(TimeoutHandler));
            }
        }

        public override void TimeoutHandler()
        {
            Hide();
        }
    }
}
