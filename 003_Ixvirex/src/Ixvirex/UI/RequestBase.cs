/*
 * Base for socket requests that are set up by chaining calls. The constructor sets a localized
 * loading message and a 15-second timeout, the setters override them and return the request, and
 * Send runs BeforeSend and then ConfirmHandler, which writes Cmd to the socket. Subclasses decide
 * whether to show the loading modal and what a timeout does; by default a timeout hides the modal
 * and opens the retry dialog, with this request as its handler and OnCancleRetryCallback as its
 * cancel action. The modal and dialog come from the lobby when it exists, otherwise from the UI
 * manager.
 */
using Ixvirex.UI.Lobby;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI
{
    public abstract class RequestBase : ISocketRequest, ConnectionRetry.EventHandler
    {
        public string Cmd;
        public string Msg;
        public float Timeout = -1f;
        public Action OnCancleRetryCallback;

        public RequestBase(string _cmd)
        {
            Cmd = _cmd;
            Msg = DefaultLoadingText;
            Timeout = DefaultTimeout;
            OnCancleRetryCallback = null;
        }

        protected string DefaultLoadingText { get { return Localization.Get("介面文字/取得資料"); } }
        protected float DefaultTimeout { get { return 15f; } }

        /// <summary>
        /// Null, with a warning, when neither the lobby nor the UI manager exists, so every caller
        /// null-checks it.
        /// </summary>
        protected static LoadingModal mCurrentLoadingModel
        {
            get
            {
                if (LobbyModal.IsExists)
                {
                    return LobbyModal.Instance.LoadingModal;
                }
                else if (UIManager.IsExists)
                {
                    return UIManager.Instance.LoadingUI;
                }
                else
                {
                    Debug.LogWarning("無可用的LoadingModal");
                    return null;
                }
            }
        }

        protected ConnectionRetry mTimeoutRetryModel
        {
            get
            {
                if (LobbyModal.IsExists)
                {
                    return LobbyModal.Instance.ConnectionRetry;
                }
                else if (UIManager.IsExists)
                {
                    return UIManager.Instance.ConnectionRetryUI;
                }
                else
                {
                    Debug.LogWarning("無可用的ConnectionRetry");
                    return null;
                }
            }
        }

        public static void HideUI()
        {
            LoadingModal loadingUI = mCurrentLoadingModel;
            
            if (loadingUI != null)
            {
                loadingUI.Hide();
            }
        }

        public virtual void TimeoutHandler()
        {
            Hide();

            ConnectionRetry retryDlg = mTimeoutRetryModel;

            // Unity's object truth test, so a destroyed dialog is treated as missing.
            if (retryDlg)
            {
                retryDlg.Event_Cancel = OnCancleRetryCallback;
                retryDlg.Show(this);
            }
        }

        public virtual void ConfirmHandler()
        {
            ClientData.Instance.WriteSocket(Cmd);
        }

        public ISocketRequest SetTimeout(float _timeout)
        {
            Timeout = _timeout;
            return this;
        }

        public ISocketRequest SetContent(string _msg)
        {
            Msg = _msg;
            return this;
        }

        /// <summary>
        /// Sets the action run when the retry dialog is cancelled, replacing any default a subclass
        /// assigned in its constructor.
        /// </summary>
        public ISocketRequest SetCallBack(Action _callBack)
        {
            OnCancleRetryCallback = _callBack;
            return this;
        }

        /// <summary>
        /// The order matters: BeforeSend runs first so an override can change Cmd, Msg or Timeout
        /// before ConfirmHandler uses them.
        /// </summary>
        public void Send()
        {
            BeforeSend();
            ConfirmHandler();
        }

        public void Hide()
        {
            LoadingModal loadingUI = mCurrentLoadingModel;
            if (loadingUI != null)
            {
                loadingUI.Hide();
            }
        }

        protected virtual void BeforeSend() { }
    }
}
