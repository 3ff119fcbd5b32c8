/*
 * Turns a failed result or an error code into a localized popup, and from the player's answer
 * decides what happens next. ShowError builds a Handler, starts one of four coroutines through
 * Undead.StartCo by error code, and returns the Handler at once while the popup is still open.
 * Each coroutine reads the title and message through GetTitle and GetMessage, waits for HintPanel,
 * may switch lobby page, send a stamina request or go back to the Launcher scene, and then calls
 * Handler.Done. Callers that must wait yield Handler.Wait() or subscribe to Event_OnDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Networking;

namespace Ixvirex
{
    /// <summary>
    /// 专用于播放错误讯息。
    /// </summary>
    internal class ErrorHandler
    {
        #region Datas

        /// <summary>
        /// Completion token for one error popup. ErrorCode and Args feed the localized text, and
        /// IsDone can only be set through Done.
        /// </summary>
        public class Handler
        {
            /// <summary>
            /// One shared instance that starts finished, so Wait() returns null and a caller's
            /// yield goes on at once. It is returned for null or succeeded results.
            /// </summary>
            public static Handler EmptyHandler = new Handler() { IsDone = true };

            public string ErrorCode {
                get;
                set;
            }
            public object[] Args {
                get;
                set;
            }

            public bool IsDone {
                get;
                private set;
            }
            /// <summary>
            /// Starts with an empty lambda, so Done can raise the event without a null check even
            /// when nobody has subscribed.
            /// </summary>
            public event Action<Handler> Event_OnDone = (a) => { };

            //
            // 结果资料，用于传递弹窗之后产生的额外资料。
            public object ResultData {
                get;
                set;
            }

            /// <summary>
            /// Returns null when already done, so no coroutine is started. Otherwise it starts
            /// Wait_co, which polls IsDone once per frame until Done is called.
            /// </summary>
            public YieldInstruction Wait() {
                if (IsDone) {
                    return null;
                }

                return Undead.StartCo(Wait_co());
            }
            public IEnumerator Wait_co() {
                while (!IsDone) {
                    yield return null;
                }
            }

            /// <summary>
            /// Stores the result before setting IsDone, so a waiter resumed by IsDone or a listener
            /// on Event_OnDone already sees ResultData.
            /// </summary>
            public Handler Done(System.Object _data = null) {
                ResultData = _data;

                IsDone = true;
                Event_OnDone(this);

                return this;
            }
        }

        #endregion

        #region Show

        /// <summary>
        /// 统一提供资讯的接口。
        /// 此方法负责通知逻辑流程应针对错误作出的流程调整，并且确认处理错误后会到什么地方。
        /// </summary>
        public static Handler ShowError(SCommonResult _result) {

            // 参数检查。
            if (null == _result) {
                // 空参数，不作处理。
                return Handler.EmptyHandler;
            }
            if (_result.IsSucceed) {
                // 预期外呼叫，传来成功讯息却要求呼叫 ShowError()。
                // 就当作错误没发生解决问题，将其转换成成功讯息。
                return Handler.EmptyHandler;
            }

            // Forwards only the error code, so the message is formatted with an empty argument
            // array.
            return ShowError(_result.err);
        }

        /// <summary>
        /// 统一提供资讯的接口。
        /// 此方法负责通知逻辑流程应针对错误作出的流程调整，并且确认处理错误后会到什么地方。
        /// </summary>
        public static Handler ShowError(string _errorCode, params object[] _args) {
            // Logs the event before the popup is chosen, so each code reaching here is recorded
            // whichever branch handles it.
            GoogleAnalyticsHelper.LogEventThread("問題追蹤", "ErrorHandler", _errorCode);

            // 到此我们收到了失败讯息。
            Fred.LogFormat("ShowError:{0}", _errorCode);

            // A fresh Handler per call, so two errors raised together are tracked separately.
            var handler = new Handler();
            handler.ErrorCode = _errorCode;
            handler.Args = _args;

            // 针对某些错误代码来个别作处理。
            switch (_errorCode) {
                // E0001 shares the gold branch: the popup offers 儲值 leading to the
                // IapDiamondToGold lobby page.
                case "E0001":
                case "E0146":   // 金币不足
                    Undead.StartCo(ShowError_ToPage_co(handler, LobbyPage.IapDiamondToGold));
                    break;
                case "E0014":   // 钻石不足
                case "E0028":   // 熔炼石不足
                    // The extra argument 1 is passed through to Lobby.SwitchPage together with the
                    // Iap page.
                    Undead.StartCo(ShowError_ToPage_co(handler, LobbyPage.Iap, 1));
                    break;
                case "E0047":   // 体力不足
                    Undead.StartCo(ShowError_ToBuyEnergy_co(handler));
                    break;
                case "C9999":   // 客户端无法处理
                case "C0009":   // 伺服器连线失败
                case "C0020":   // 心跳封包异常
                    Undead.StartCo(ShowError_BackToLauncher_co(handler));
                    break;
                default:        // 其他错误讯息弹窗，不做后续处理。
                    Undead.StartCo(ShowError_HintOnly_co(handler));
                    break;
            }

            // Returned before the coroutine has shown anything; IsDone turns true only after the
            // player closes the popup.
            return handler;
        }

        /// <summary>
        /// 作用纯粹是显示讯息。
        /// </summary>
        private static IEnumerator ShowError_HintOnly_co(Handler _handler) {
            string title = GetTitle(_handler);
            string msg = GetMessage(_handler);

            // 确认
            HintPanel.Show(title, msg, HintPanel.ButtonType.確認);
            yield return HintPanel.Wait();

            _handler.Done();
        }

        /// <summary>
        /// 资源不足时显示，并可前往指定页面。
        /// </summary>
        private static IEnumerator ShowError_ToPage_co(Handler _handler, LobbyPage _page, params object[] _args) {
            string title = GetTitle(_handler);
            string msg = GetMessage(_handler);

            // The first Args element names the target (0 the store, else the items); both show the
            // 儲值 button that leads there. It must be a boxed int, or the cast throws InvalidCastException.
            int buttonType = 0;
            if (null != _handler.Args && _handler.Args.Length > 0) {
                buttonType = (int)_handler.Args[0];
            }
            
            HintPanel.Show(title, msg, HintPanel.ButtonType.確認_儲值);
            yield return HintPanel.Wait();

            // LastResult is read only after HintPanel.Wait(), so it holds the button pressed on
            // this popup.
            var button = HintPanel.LastResult;
            if (button == HintPanel.ButtonType.儲值) {
                // 真正前往大厅
                if (null != Lobby.Instance) {
                    // With no Lobby instance the page switch is skipped, but the handler is still
                    // marked done below.
                    Lobby.Instance.SwitchPage(_page, _args);
                }
            }

            _handler.Done();
        }

        /// <summary>
        /// 购买体力按钮显示
        /// </summary>
        private static IEnumerator ShowError_ToBuyEnergy_co(Handler _handler) {
            string title = GetTitle(_handler);
            string msg = GetMessage(_handler);

            // 询问是否购买体力。
            HintPanel.Show(title, msg, HintPanel.ButtonType.確認_儲值);
            yield return HintPanel.Wait();

            var button = HintPanel.LastResult;
            if (button == HintPanel.ButtonType.儲值) {
                // 购买体力。
                string cmd = "buy_stamina_ask";
                // The stamina request is only sent, not awaited, so Done runs right after sending,
                // before any reply.
                var factory = SocketRequestFactory.Create(SocketReqMode.Background, cmd);
                factory.Send();
            }

            _handler.Done();
        }

        /// <summary>
        /// 在弹窗后强制回到「启动页」。
        /// </summary>
        private static IEnumerator ShowError_BackToLauncher_co(Handler _handler) {

            // Disconnects before the popup is shown, so no more network traffic is handled while
            // the player reads it.
            if (NetworkManager.Instance.ConnectionStatus != ConnectionState.Disconnected) {
                // 强制断线并登出。
                NetworkManager.Instance.Disconnect();
            }

            string title = GetTitle(_handler);
            string msg = GetMessage(_handler);
            HintPanel.Show(title, msg, HintPanel.ButtonType.確認);
            yield return HintPanel.Wait();

            // 强制切换场景。
            string callerMsg = string.Format("ShowError_BackToLauncher_co, {0}, {1}", title, msg);
            // The title and message go along with the scene switch so the caller of the switch can
            // be traced.
            SceneSwitch.SwitchTo("Launcher", callerMsg);

            _handler.Done();
        }

        #endregion

        #region Utilities

        /// <summary>
        /// For "E0047" the key is "錯誤代碼/標題/E0047", and "error" is passed to Localization.Get as its
        /// second argument.
        /// </summary>
        public static string GetTitle(string _errCode) {
            string key = string.Format(@"錯誤代碼/標題/{0}", _errCode);
            string result = Localization.Get(key, "error");
            return result;
        }

        public static string GetMessage(string _errCode, params object[] _args) {
            string key = string.Format(@"錯誤代碼/{0}", _errCode);

            string value = string.Empty;
            // The key must exist before formatting. For "E0047" the key is "錯誤代碼/E0047", formatted
            // with the Args through GetMappingFormat. The out value is not used.
            if (Localization.TryGet(key, out value)) {
                return Localization.GetMappingFormat(key, _args);
            }

            // With no localized entry, the raw code itself becomes the message, so the popup never
            // shows empty text.
            return _errCode;
        }

        private static string GetTitle(Handler _handler) {
            return GetTitle(_handler.ErrorCode);
        }

        private static string GetMessage(Handler _handler) {
            return GetMessage(_handler.ErrorCode, _handler.Args);
        }

        #endregion

    }
}
