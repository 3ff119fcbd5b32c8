/*
 * Sends the command, then shows the loading modal; on timeout the base handler opens the retry
 * dialog, which has no cancel callback unless SetCallBack supplied one.
 */
using Ixvirex.UI.Lobby;
using UnityEngine.Events;

namespace Ixvirex.UI
{
    class CancelableReq : RequestBase
    {
        public CancelableReq(string _cmd) : 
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
    }
}
