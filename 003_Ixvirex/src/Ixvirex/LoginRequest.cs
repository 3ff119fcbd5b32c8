/*
 * Makes callers wait until login has reached player data. In that state Send runs the callback at
 * once; otherwise callbacks and fallbacks are queued in static lists, and one shared instance
 * shows a loading modal and, if disconnected, reconnects and waits for the player's initial data.
 * A result of 1 runs every queued login callback, hides the modal and empties both lists. If the
 * modal times out, a retry dialog replaces it, and cancelling there runs the queued fallbacks
 * instead. The modal and dialog come from the lobby when it exists, otherwise from the UI manager.
 */
using Ixvirex.Networking;
using Ixvirex.UI.Lobby;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex
{
    public class LoginRequest : ConnectionRetry.EventHandler
    {
        /// <summary>
        /// Created on the first Send that has to queue, then reused; the lists below are static, so
        /// every caller shares one queue.
        /// </summary>
        private static LoginRequest mInstance;

        private string Msg;
        private float Timeout = -1f;

        public LoginRequest()
        {
            Msg = DefaultLoadingText;
            Timeout = DefaultTimeout;
        }

        static List<Action> mLoginCallbackList = new List<Action>();
        static List<Action> mFallbackList = new List<Action>();

        #region Static

        /// <summary>
        /// Null arguments are ignored, and a delegate that is already queued is not added twice. If
        /// the connection is not disconnected, the call only queues and logs, and the attempt
        /// already under way serves it.
        /// </summary>
        public static void Send(Action _loginCallback, Action _fallback)
        {
            switch (ClientData.Instance.CurrentLoginState)
            {
                case LoginResult.Done:
                case LoginResult.PlayerDataReceived:

                    if (_loginCallback != null)
                    {
                        _loginCallback();
                    }
                    break;

                default:
                    if (_loginCallback != null)
                    {
                        if (!mLoginCallbackList.Contains(_loginCallback))
                        {
                            mLoginCallbackList.Add(_loginCallback);
                        }
                    }

                    if (_fallback != null)
                    {
                        if (!mFallbackList.Contains(_fallback))
                        {
                            mFallbackList.Add(_fallback);
                        }
                    }

                    if (mInstance == null)
                    {
                        mInstance = new LoginRequest();
                    }

                    if (NetworkManager.Instance.ConnectionStatus == ConnectionState.Disconnected)
                    {
                        mInstance.ConfirmHandler();
                    }
                    else
                    {
                        DebugHelper.LogWarningFormat("正在進行登入 {0}, 連線狀況 {1}",
                                                     ClientData.Instance.CurrentLoginState,
                                                     NetworkManager.Instance.ConnectionStatus);
                    }

                    break;
            }
        }

        /// <summary>
        /// Drops queued callbacks and fallbacks without running either, then hides the modal;
        /// before any instance exists, only the lists are cleared.
        /// </summary>
        public static void Hide()
        {
            mLoginCallbackList.Clear();
            mFallbackList.Clear();

            if (mInstance == null)
            {
                return;
            }

            mInstance.HideUI();
        }

        #region Properties

        private string DefaultLoadingText { get { return Localization.Get("介面文字/重新連線"); } }
        private float DefaultTimeout {  get { return 15f; } }

        /// <summary>
        /// The lobby's modal wins over the UI manager's; the result is null, with a warning, when
        /// neither exists, so callers null-check it.
        /// </summary>
        static LoadingModal mCurrentLoadingModel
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

        Ixvirex.UI.Lobby.ConnectionRetry mTimeoutRetryModel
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

        #endregion

        #endregion

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if ReLogin runs
        /// several times, so one result can't run OnLogin twice.
        /// </summary>
        void ReLogin()
        {
            if (NetworkManager.Instance.ConnectionStatus == ConnectionState.Disconnected)
            {
                ClientData.Instance.Socket_GetPlayerInitialData -= Socket_GetPlayerInitialData;
                ClientData.Instance.Socket_GetPlayerInitialData += Socket_GetPlayerInitialData;

                NetworkManager.Instance.Connect(Param.Data.testServer);
            }
        }

        void HideUI()
        {
            LoadingModal loadingUI = mCurrentLoadingModel;

            if (loadingUI != null)
            {
                loadingUI.Hide();
            }
        }

        /// <summary>
        /// Callbacks run in queue order; clearing the fallbacks as well means a later cancel runs
        /// nothing from this round.
        /// </summary>
        void OnLogin()
        {
            HideUI();

            for (int i = 0; i < mLoginCallbackList.Count; i++)
            {
                Action callback = mLoginCallbackList[i];
                if (callback != null)
                {
                    callback();
                }
            }
            mLoginCallbackList.Clear();
            mFallbackList.Clear();
        }

        /// <summary>
        /// This is the timeout action given to the loading modal. The dialog's bool test is Unity's
        /// object check, so a destroyed dialog counts as absent.
        /// </summary>
        public void TimeoutHandler()
        {
            HideUI();

            Ixvirex.UI.Lobby.ConnectionRetry retryDlg = mTimeoutRetryModel;

            if (retryDlg)
            {
                retryDlg.Event_Cancel = OnCancelCallback;
                retryDlg.Show(this);
            }
        }

        /// <summary>
        /// Shows the modal with TimeoutHandler as its timeout action, then finishes at once if
        /// login has already completed, or starts reconnecting.
        /// </summary>
        public void ConfirmHandler()
        {
            LoadingModal loadingUI = mCurrentLoadingModel;
            if (loadingUI != null)
            {
                loadingUI.Show(Msg, Timeout, new UnityAction(TimeoutHandler));
            }

            switch (ClientData.Instance.CurrentLoginState)
            {
                case LoginResult.Done:
                case LoginResult.PlayerDataReceived:
                    {
                        OnLogin();
                        break;
                    }

                default:
                    ReLogin();
                    break;
            }
        }

        /// <summary>
        /// Unsubscribes on the first result; any result other than 1 leaves the callbacks queued
        /// and the modal showing until it times out.
        /// </summary>
        private void Socket_GetPlayerInitialData(int _result)
        {
            ClientData.Instance.Socket_GetPlayerInitialData -= Socket_GetPlayerInitialData;
            if (_result == 1)
            {
                OnLogin();
            }
        }

        /// <summary>
        /// Runs fallbacks in order and clears both lists; TimeoutHandler has already hidden the
        /// modal.
        /// </summary>
        void OnCancelCallback()
        {
            for (int i = 0; i < mFallbackList.Count; i++)
            {
                Action callback = mFallbackList[i];
                if (callback != null)
                {
                    callback();
                }
            }
            mLoginCallbackList.Clear();
            mFallbackList.Clear();
        }
    }
}
