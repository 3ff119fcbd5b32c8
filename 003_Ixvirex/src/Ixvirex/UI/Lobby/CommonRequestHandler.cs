/*
 * Wraps one server command. Sending shows a loading modal with a message and timeout, then writes
 * the command to the socket. If that modal times out, TimeoutHandler hides it and opens the retry
 * dialog for this handler with the cancel callback attached. Both dialogs come from the lobby when
 * it exists, else from UIManager, else they are null and a warning is logged.
 */
using Ixvirex.UI.Lobby.Store.Gatcha;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.UI.Lobby
{
    /// <summary>
    /// 一般格子後台資料轉換
    /// </summary>
    class CommonRequestHandler : ConnectionRetry.EventHandler      // 從server要資料的物件
    {
        public string Cmd;
        public string Msg;
        public float Timeout = 15f;
        public Action OnCancleRetryCallback;

        public static string DefaultLoadingText { get { return Localization.Get("介面文字/取得資料"); } }

        /// <summary>
        /// A null message is replaced with the localized default loading text, while an empty
        /// string is kept.
        /// </summary>
        public static CommonRequestHandler Create(string _cmd, string _msg = null)
        {
            return new CommonRequestHandler { Cmd = _cmd, Msg = _msg == null ? DefaultLoadingText : _msg };
        }
        /// <summary>
        /// Adds the cancel callback and timeout to the basic factory; Timeout otherwise stays 15
        /// seconds.
        /// </summary>
        public static CommonRequestHandler Create(string _cmd, string _msg, float _timeout, Action _onCancleRetry)
        {
            CommonRequestHandler ret = Create(_cmd, _msg);
            ret.OnCancleRetryCallback = _onCancleRetry;
            ret.Timeout = _timeout;
            return ret;
        }

        public static void HideUI()
        {
            LoadingModal loadingModal = CurrentLoadingModel;
            if (loadingModal != null) loadingModal.Hide();
        }

        public static LoadingModal CurrentLoadingModel
        {
            get
            {
                if (LobbyModal.Instance != null)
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

        public static ConnectionRetry CurrentRetryModel
        {
            get
            {
                if (LobbyModal.Instance != null)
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

        // 避免多個 handler 有不連貫的狀況
        public static void CancleRetryAction()
        {
            // Switches to the "Launcher" scene, passing text that names this method as the second
            // argument.
            SceneSwitch.SwitchTo("Launcher", "CommonRequestHandler, CancleRetryAction");
        }

        public void TimeoutHandler()
        {
            LoadingModal loadingModal = CurrentLoadingModel;
            if (loadingModal != null) loadingModal.Hide();

            ConnectionRetry connectionRetry = CurrentRetryModel;
            // The cancel callback is assigned just before Show, so the dialog cancels with this
            // handler's callback, which is null unless the four-argument Create set it.
            if (connectionRetry)
            {
                connectionRetry.Event_Cancel = OnCancleRetryCallback;
                connectionRetry.Show(this);
            }
        }

        public void ConfirmHandler()
        {
            LoadingModal loadingModal = CurrentLoadingModel;
            if (loadingModal)
            {
                // The modal's timer starts before the write, and the socket write happens even
                // when no loading modal is found.
                loadingModal.Show(Msg, Timeout, new UnityAction(TimeoutHandler));
            }
            ClientData.Instance.WriteSocket(Cmd);
        }

        public void Send()
        {
            ConfirmHandler();
        }

        public void Hide()
        {
            CurrentLoadingModel.Hide();
        }
    }
}
