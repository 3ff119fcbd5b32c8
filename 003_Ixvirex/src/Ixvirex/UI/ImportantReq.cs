/*
 * Sends the command and shows the loading modal; if it times out and the user cancels the retry
 * dialog, the game switches back to the launcher scene. SetCallBack would replace that cancel
 * action.
 */
using Ixvirex.UI.Lobby;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI
{
    class ImportantReq : RequestBase
    {
        public ImportantReq(string _cmd) : base(_cmd)
        {
            OnCancleRetryCallback = BackToLauncher;
        }

        public override void ConfirmHandler()
        {
            base.ConfirmHandler();

            LoadingModal loadingUI = mCurrentLoadingModel;
            if (loadingUI != null)
            {
                loadingUI.Show(Msg, Timeout, new UnityAction(TimeoutHandler));
            }
        }

        void BackToLauncher()
        {
            SceneSwitch.SwitchTo("Launcher", "CommonRequestHandler, CancleRetryAction");
        }
    }
}
