/*
 * Drives in-app purchases on Android by pairing server socket commands with three Java-side
 * payment channels: GoogleIabHelper, MeasyBillingHelper and a PurchaseDialog that opens a URL.
 * Initialize must run before any purchase, because it creates the Java helpers, the proxy
 * listeners and the dialog. RefreshPayItems asks the server for products and fills PayItemSetting.
 * BuyProduct sends begin_bill, and the server's result code picks the channel in Socket_BeginBill.
 * Each channel reports back through a proxy listener; the class then confirms with the server,
 * shows the outcome and raises OnPurchaseSuccess or logs a failure, while mLastProductData carries
 * the chosen product across these asynchronous steps for analytics.
 */
using Ixvirex.Networking;
using JsonFx.Json;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.Iap
{
    internal class IapController_Android : IIapController
    {
        /// <summary>
        /// Passed unchanged to MeasyBillingHelper.initialize together with a false flag; nothing
        /// else in this class reads these values.
        /// </summary>
        private static readonly string MEASY_ACCOUNT = "MEASY_ACCOUNT_PLACEHOLDER";
        private static readonly string MEASY_SERVICE_CODE = "MEASY_SERVICE_CODE_PLACEHOLDER";

        public event Action<string> OnInitialized;

        public event Action<string> OnInitializeFailed;

        public event Action<string> OnPurchaseFailed;

        /// <summary>
        /// Raised with a short channel tag once a native purchase flow has been started, before its
        /// result is known.
        /// </summary>
        public event Action<string> ProcessPurchase;

        public event Action OnPurchaseSuccess;

        /// <summary>
        /// Raised by EndRefresh with whether the product list loaded, passing this controller so
        /// listeners can read PayItemSetting.
        /// </summary>
        public event Action<bool, IIapController> OnRefreshed;

        private AndroidJavaClass mGoogleIabHelperClass;
        private AndroidJavaClass mMeasyBillingHelperClass;

        private MeasyListener mMeasyListener;
        private GoogleIapListener mGoogleIabListener;

        private PurchaseDialogListener mPurchaseDialogListener;
        /// <summary>
        /// Built on the Android UI thread by CreatePurchaseDialog, which can finish after
        /// Initialize returns, so it may still be null when read; every use checks the reference
        /// and its raw Java pointer first.
        /// </summary>
        private AndroidJavaObject mPurchaseDialog;

        /// <summary>
        /// Cleared on each refresh and filled from the server's product list only when the
        /// bill-options reply reports success.
        /// </summary>
        private PayItemSetting mPayItemSetting = new PayItemSetting();

        /// <summary>
        /// Product picked by the latest BuyProduct; each outcome path logs it to analytics and then
        /// nulls it, so a later callback cannot report the same purchase again.
        /// </summary>
        private IapProductData mLastProductData = null;

        /// <summary>
        /// Localized success and failure texts, loaded in Initialize and shown in result dialogs;
        /// they stay empty until Initialize has run.
        /// </summary>
        private string mIapSuccess = string.Empty;
        private string mIapFailed = string.Empty;

        public PayItemSetting PayItemSetting
        {
            get { return mPayItemSetting; }
        }

        public IapController_Android()
        {
        }

        /// <summary>
        /// Detaches the handlers this class added to the ClientData singleton and to its three
        /// proxy listeners, skipping any listener that Initialize never created.
        /// </summary>
        ~IapController_Android()
        {
            if (ClientData.Instance != null)
            {
                ClientData.Instance.Socket_SetBillOptions -= Socket_SetBillOptions;
                ClientData.Instance.Socket_BeginBill -= Socket_BeginBill;
                ClientData.Instance.Socket_IAppBillConsume -= Socket_IAppBillConsume;
            }

            if (mGoogleIabListener != null)
            {
                mGoogleIabListener.ItemConsumed -= GoogleIabConsumed;
                mGoogleIabListener.PurchaseFinished -= GoogleIabPurchased;
                mGoogleIabListener.HasPendingPurchase -= GoogleIabHasPendingPurchase;
            }

            if (mMeasyListener != null)
            {
                mMeasyListener.PurchaseFinished -= MeasyPurchased;
            }

            if (mPurchaseDialogListener != null)
            {
                mPurchaseDialogListener.PurchaseFinished -= PurchaseDialogFinished;
            }
        }

        /// <summary>初始化</summary>
        public void Initialize()
        {
            // All setup runs inside one try, so a failure at any Java call is reported through
            // OnInitializeFailed instead of escaping; the steps after the failing one are skipped.
            Exception exception = null;
            try
            {
                mGoogleIabHelperClass = new AndroidJavaClass("com.ixvirex.unity.helpers.GoogleIabHelper");
                mGoogleIabListener = new GoogleIapListener();
                // The helper is a Java singleton; initialize hands it the proxy so Java can call
                // back into the listener's lower-case methods.
                mGoogleIabHelperClass.CallStatic<AndroidJavaObject>("getSharedInstance").Call("initialize", mGoogleIabListener);

                mMeasyBillingHelperClass = new AndroidJavaClass("com.ixvirex.unity.helpers.MeasyBillingHelper");
                mMeasyListener = new MeasyListener();
                mMeasyBillingHelperClass.CallStatic<AndroidJavaObject>("getSharedInstance").Call("initialize", mMeasyListener, MEASY_ACCOUNT, MEASY_SERVICE_CODE, false);

                mPurchaseDialogListener = new PurchaseDialogListener();
                AndroidJavaClass unityActivity = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
                // The dialog has to be built on the Android UI thread, so construction is posted
                // there and completes asynchronously while Initialize continues.
                unityActivity.GetStatic<AndroidJavaObject>("currentActivity").Call("runOnUiThread", new AndroidJavaRunnable(CreatePurchaseDialog));

                mGoogleIabListener.ItemConsumed += GoogleIabConsumed;
                mGoogleIabListener.PurchaseFinished += GoogleIabPurchased;
                mGoogleIabListener.HasPendingPurchase += GoogleIabHasPendingPurchase;

                mMeasyListener.PurchaseFinished += MeasyPurchased;

                mPurchaseDialogListener.PurchaseFinished += PurchaseDialogFinished;

                mIapSuccess = Localization.Get("介面文字/儲值成功", "成功");
                mIapFailed = Localization.Get("介面文字/儲值失敗", "失敗");
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception == null)// succeed.
            {
                global::DebugHelper.Log("iap init succeed (android).");
                if (OnInitialized != null) OnInitialized("is ok");
            }
            else// error.
            {
                global::DebugHelper.LogException(new Exception("iap init in android", exception));
                // The failure text is the exception message and its stack trace joined by a space.
                if (OnInitializeFailed != null) OnInitializeFailed(string.Format("{0} {1}", exception.Message, exception.StackTrace));
            }
        }

        /// <summary>重新取得付費道具</summary>
        public void RefreshPayItems()
        {
            // Clearing first means PayItemSetting stays empty if the refresh fails or never gets a
            // reply.
            mPayItemSetting.Clear();

            // Subscribed for one reply only; Socket_SetBillOptions or OnSetBillOptionsTimeout
            // removes it again.
            ClientData.Instance.Socket_SetBillOptions += Socket_SetBillOptions;

            // Example: payment bits 5 from a store install send request_bill_options [5,1]; a
            // non-store install sends 0 as the second value.
            ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Default, string.Format("request_bill_options [{0},{1}]", global::Platform.getPaymentBits(), global::Platform.isAppDownloadFromStore() ? 1 : 0));
            // OnSetBillOptionsTimeout is the request callback; it unsubscribes the reply handler
            // and reports the refresh as failed.
            socketReq.SetContent(Localization.Get("介面文字/取得商品資訊中", "loading...")).SetCallBack(OnSetBillOptionsTimeout).Send();
        }

        /// <summary>SetBillOptions逾時回應</summary>
        private void OnSetBillOptionsTimeout()
        {
            ClientData.Instance.Socket_SetBillOptions -= Socket_SetBillOptions;

            this.EndRefresh(false);
        }

        /// <summary>說明付費計劃</summary>
        private void Socket_SetBillOptions(int result, System.Collections.Generic.IList<IProductDefinition> products)
        {
            // Hides the loading modal that the request showed, then unsubscribes so a later reply
            // is not handled a second time.
            LobbyModal.Instance.LoadingModal.Hide();

            ClientData.Instance.Socket_SetBillOptions -= Socket_SetBillOptions;

            // Only result 1 counts as success; any other code leaves PayItemSetting empty and
            // raises OnRefreshed with false.
            if (result != 1)// error.
            {
                this.EndRefresh(false);
                return;
            }

            mPayItemSetting.Init(products);

            this.EndRefresh(true);
        }

        private void EndRefresh(bool _isOk)
        {
            if (OnRefreshed != null) OnRefreshed(_isOk, this);
        }

        /// <summary>購買商品</summary>
        public void BuyProduct(IProductDefinition _p)
        {
            // A null product does nothing: no request is sent and no event is raised.
            if (_p == null) return;

            string buyCommand;
            // These scheme ids add a second argument "2.0" to begin_bill; for example, index 7
            // under scheme 88 sends begin_bill ["7","2.0"], while under any other scheme it sends
            // begin_bill ["7"].
            switch (_p.PaymentSchemeId)
            {
                case 88:
                case 89:
                case 99:
                case 104:
                case 141: // google play
                    buyCommand =
                        string.Format("begin_bill [\"{0}\",\"{1}\"]", _p.Index, "2.0");
                    break;

                default:
                    buyCommand = string.Format("begin_bill [\"{0}\"]", _p.Index);
                    break;
            }

            // A new IapProductData replaces any earlier one, so only the latest purchase is
            // tracked.
            mLastProductData = new IapProductData();
            mLastProductData.productId = _p.ProductId;
            GoogleAnalyticsHelper.LogEvent("購買鑽石", "點擊商品", _p.ProductId);

            // Removing before adding keeps each handler attached once even when BuyProduct is
            // called again before a reply arrives; both handlers detach themselves when they run.
            ClientData.Instance.Socket_BeginBill -= Socket_BeginBill;
            ClientData.Instance.Socket_BeginBill += Socket_BeginBill;
            ClientData.Instance.Socket_IAppBillConsume -= Socket_IAppBillConsume;
            ClientData.Instance.Socket_IAppBillConsume += Socket_IAppBillConsume;

            ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.OneShot, buyCommand);
            socketReq.SetContent(Localization.Get("介面文字/取得資訊中", "loading...")).Send();
        }

        /// <summary>說明購買方式</summary>
        private void Socket_BeginBill(int result, params object[] args)
        {
            // Each begin_bill gets one reply: the handler detaches before it dispatches on the
            // result.
            ClientData.Instance.Socket_BeginBill -= Socket_BeginBill;

            LobbyModal.Instance.LoadingModal.Hide();
            GoogleAnalyticsHelper.LogEvent("購買鑽石", "取得商品結果", result.ToString());

            // The result code selects the path: -1 and -2 fail with an optional message, 54 starts
            // Google Play billing, 89 the Measy helper and 999 the URL dialog; any other code is
            // logged and treated as a failure.
            switch (result)
            {
                case -2:
                case -1:
                    BeginBill_Failed(args);
                    break;

                case 54:
                    BeginBill_GooglePlay(args);
                    break;

                case 89:
                    BeginBill_Measy_TaiwanMobile(args);
                    break;

                case 999:
                    BeginBill_Url(args);
                    break;

                default:
                    global::DebugHelper.LogWarningFormat("無法處理的狀況 : {0}", result);
                    BeginBill_Failed(args);
                    break;
            }
        }

        private void BeginBill_Failed(params object[] args)
        {
            // args[0] is the server's message. With no args the message is empty and no dialog is
            // shown, but OnPurchaseFailed is still raised, with an empty string.
            string message = args.Length > 0 ? args[0].ToString() : string.Empty;
            if (!string.IsNullOrEmpty(message))
                LobbyModal.Instance.IapDialog.Show(args[0].ToString(), Localization.Get("錯誤代碼/標題/C0003"));

            if (OnPurchaseFailed != null) OnPurchaseFailed(message);
        }

        private void BeginBill_GooglePlay(params object[] args)
        {
            // The path needs the product id and the payload from the server; with fewer than two
            // args the purchase stops before Google Play is called.
            if (args.Length < 2)
            {
                if (OnPurchaseFailed != null) OnPurchaseFailed("google - invalid args count.");
                return;
            }

            string productId = args[0].ToString();
            string payLoad = args[1].ToString();

            // Logs the productId and payload pair as JSON to analytics before the purchase starts.
            System.Collections.Hashtable jsonReporting = MiniJSON.CreateTable();
            jsonReporting.Add("productId", productId);
            jsonReporting.Add("payLoad", payLoad);
            string jsonString = JsonTools.ToJson(jsonReporting);
            GoogleAnalyticsHelper.LogEvent("購買鑽石", "GooglePlay傳送Payload", jsonString);

            // The loading modal shown here stays up until a Google callback such as
            // GoogleIabPurchased or GoogleIabHasPendingPurchase hides it.
            mGoogleIabHelperClass.CallStatic<AndroidJavaObject>("getSharedInstance").Call("startPurchase", productId, payLoad);
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("介面文字/處理中"));

            if (ProcessPurchase != null) ProcessPurchase("google");
        }

        private void BeginBill_Measy_TaiwanMobile(params object[] args)
        {
            if (args.Length < 1)
            {
                if (OnPurchaseFailed != null) OnPurchaseFailed("taiwan mobile - invalid args count.");
                return;
            }
            GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買開始", mLastProductData.ToString());

            // The purchase data must arrive as a dictionary holding the transaction number,
            // product name, app key, price and production flag; any other type fails the purchase.
            var dict = args[0] as System.Collections.Generic.Dictionary<string, object>;
            if (dict == null)
            {
                if (OnPurchaseFailed != null) OnPurchaseFailed("taiwan mobile - invalid args dict.");
                return;
            }

            string productName = dict.GetStringValue("productName", string.Empty);
            string trxNo = dict.GetStringValue("trxNo", string.Empty);
            string appKey = dict.GetStringValue("appKey", string.Empty);
            // production is true only for an integer 1. Missing keys fall back to the defaults
            // given here, so an absent price becomes 0.
            bool production = dict.GetIntValue("production", 0) == 1;
            double price = dict.GetDoubleValue("price", 0);

            // The Measy helper answers through MeasyListener.onPurchaseFinished, which ends up in
            // MeasyPurchased.
            mMeasyBillingHelperClass.CallStatic<AndroidJavaObject>("getSharedInstance").Call("startPurchase", trxNo, productName, appKey, price, production);

            if (ProcessPurchase != null) ProcessPurchase("taiwan mobile");
        }

        private void BeginBill_Url(params object[] args)
        {
            // Without a URL argument the method returns quietly and raises no event.
            if (args.Length < 1) return;

            GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買開始", mLastProductData.ToString());
            string url = args[0].ToString();
            if (string.IsNullOrEmpty(url))
            {
                if (OnPurchaseFailed != null)
                    OnPurchaseFailed("url - invalid args.");
            }

            // A value that does not start with http is treated as a path and appended to the fixed
            // https site base; a value that does start with http is used as it is.
            if (!url.StartsWith("http"))
            {
                url = string.Format("https://www.ixvirex.com/{0}", url);
            }

            // If the dialog is not yet created or its Java object is gone, no dialog opens, but
            // ProcessPurchase is still raised.
            if ((mPurchaseDialog != null) && (mPurchaseDialog.GetRawObject() != IntPtr.Zero))
            {
                // The session key and the NeedDrt flag from the network layer go to the dialog
                // with the URL; the result comes back through PurchaseDialogFinished.
                mPurchaseDialog.Call("startPurchase", url, ClientData.Instance.SessionKey, Ixvirex.Networking.NetworkManager.Instance.NeedDrt);
            }

            if (ProcessPurchase != null) ProcessPurchase("url");
        }

        /// <summary>接收鑽石結果</summary>
        private void Socket_IAppBillConsume(string _token)
        {
            // Reply to iapp_bill_consume. A non-empty token leads to consuming the Google
            // purchase, and GoogleIabConsumed then finishes the flow; an empty token is logged as
            // a failure and ends tracking.
            ClientData.Instance.Socket_IAppBillConsume -= Socket_IAppBillConsume;

            if (!string.IsNullOrEmpty(_token))
            {
                mGoogleIabHelperClass.CallStatic<AndroidJavaObject>("getSharedInstance").Call("consumePurchase", _token);
            }
            else
            {
                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買失敗", mLastProductData.ToString() + "_token_" + _token);
                    mLastProductData = null;
                }
            }
        }

        /// <summary>清除gplay緩存完成</summary>
        private void GoogleIabConsumed(string token)
        {
            // Last step of a Google Play purchase: shows success, logs it, sends a background
            // wallet request and raises OnPurchaseSuccess.
            LobbyModal.Instance.LoadingModal.Hide();

            LobbyModal.Instance.IapDialog.Show(mIapSuccess);
            if (mLastProductData != null)
            {
                GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買成功", mLastProductData.ToString());
                mLastProductData = null;
            }

            string wallet = string.Format("wallet");
            ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Background, wallet);
            socketReq.Send();

            if (OnPurchaseSuccess != null) OnPurchaseSuccess();
        }

        /// <summary>有尚未完成的訂單</summary>
        private void GoogleIabHasPendingPurchase(string data)
        {
            // data is the bracketed string built by GeneratePurchaseParam; GoogleIabDialog keeps
            // it and sends it with iapp_bill_consume when the player confirms.
            global::DebugHelper.LogFormat("IabHasPendingPurchase {0}", data);

            LobbyModal.Instance.LoadingModal.Hide();
            LobbyModal.Instance.GoogleIabDialog.Show(data);
        }

        private void MeasyPurchased(int _result)
        {
            global::DebugHelper.LogFormat("Measy purchased: {0}", _result);
            // The Measy helper signals success with 200. Any other code is only logged with the
            // code appended; no dialog is shown and no failure event is raised.
            if (_result == 200)
            {
                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買成功", mLastProductData.ToString());
                    mLastProductData = null;
                }

                LobbyModal.Instance.IapDialog.Show(mIapSuccess, Localization.Get("介面文字/訊息"));

                string wallet = string.Format("wallet");
                ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Background, wallet);
                socketReq.Send();

                if (OnPurchaseSuccess != null) OnPurchaseSuccess();
            }
            else
            {
                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買失敗", mLastProductData.ToString() + "_result_" + _result);
                    mLastProductData = null;
                }
            }
        }

        private void GoogleIabPurchased(int _result, string _data)
        {
            LobbyModal.Instance.LoadingModal.Hide();

            // 0 means success here. _data is the bracketed purchase-and-signature string and goes
            // to the server in iapp_bill_consume, whose reply arrives in Socket_IAppBillConsume.
            if (_result == 0)
            {
                string gplay = string.Format("iapp_bill_consume {0}", _data);
                ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Default, gplay);
                socketReq.SetContent(Localization.Get("介面文字/處理中")).Send();

                GoogleAnalyticsHelper.LogEvent("購買鑽石", "GooglePlay接收Payload", _data);
            }
            else
            {
                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "GooglePlay購買失敗", mLastProductData.ToString() + "_result_" + _result);
                    mLastProductData = null;
                }
            }
        }

        /// <summary>購買結果</summary>
        private void PurchaseDialogFinished(int result, string data)
        {
            // data is JSON from the PurchaseDialog; anything that does not parse into an object
            // shows a generic failure and logs the callback's own result code.
            var dict = JsonFx.Json.JsonReader.Deserialize(data) as System.Collections.Generic.Dictionary<string, object>;
            if (dict == null)
            {
                LobbyModal.Instance.SystemMessageDialog.Show(mIapFailed, "unexpected failed.");

                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買失敗", mLastProductData.ToString() + "_result_" + result);
                    mLastProductData = null;
                }

                return;
            }

            // The callback's result is replaced by the JSON success field, so later failure logs
            // carry that value; for example, {"success":0,"reason":"x"} shows x and logs
            // _result_0.
            result = dict.GetIntValue("success", 0);
            bool success = result == 1;
            if (success)
            {
                // When send_back is present, it is sent back to the server as finish_bill
                // ["value"]; when it is empty, that request is skipped but success is still shown.
                string iapp = dict.GetStringValue("send_back", string.Empty);
                if (!string.IsNullOrEmpty(iapp))
                {
                    string socketCommand = string.Format("finish_bill [\"{0}\"]", iapp);
                    ISocketRequest socketReq = SocketRequestFactory.Create(SocketReqMode.Background, socketCommand);
                    socketReq.Send();
                }

                LobbyModal.Instance.SystemMessageDialog.Show(Localization.Get("介面文字/訊息"), mIapSuccess);

                string wallet = string.Format("wallet");
                ISocketRequest socketReq2 = SocketRequestFactory.Create(SocketReqMode.Background, wallet);
                socketReq2.Send();

                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買成功", mLastProductData.ToString());
                    mLastProductData = null;
                }

                if (OnPurchaseSuccess != null) OnPurchaseSuccess();
            }
            else
            {
                string reason = dict.GetStringValue("reason", string.Empty);
                LobbyModal.Instance.SystemMessageDialog.Show(mIapFailed, reason);

                if (mLastProductData != null)
                {
                    GoogleAnalyticsHelper.LogEvent("購買鑽石", "購買失敗", mLastProductData.ToString() + "_result_" + result);
                    mLastProductData = null;
                }
            }
        }

        #region PurchaseDialogListener

        /// <summary>
        /// Proxy for the Java MeasyListener interface. Java calls onPurchaseFinished by name, and
        /// the result is queued on the UnityThreadHelper dispatcher so PurchaseFinished subscribers
        /// run on Unity's main thread rather than the calling Java thread.
        /// </summary>
        private class MeasyListener : AndroidJavaProxy
        {
            public MeasyListener()
                : base("com.ixvirex.unity.helpers.MeasyBillingHelper$MeasyListener")
            {
            }

            public event UnityAction<int> PurchaseFinished;

            private void onPurchaseFinished(int result)
            {
                var task = UnityThreading.Task.Create(OnPurchaseFinished);
                task.UserData = result;
                global::UnityThreadHelper.Dispatcher.Dispatch(task);
            }

            private void OnPurchaseFinished(UnityThreading.Task task)
            {
                if (PurchaseFinished != null) PurchaseFinished((int)task.UserData);
            }
        }

        /// <summary>
        /// Proxy for the Java GoogleIabListener. Each lower-case method is called from Java by
        /// name, packs its arguments into task.UserData and dispatches the task; the matching
        /// underscore method then unpacks them and raises the C# event.
        /// </summary>
        private class GoogleIapListener : AndroidJavaProxy
        {
            public GoogleIapListener()
                : base("com.ixvirex.unity.helpers.GoogleIabHelper$GoogleIabListener")
            {
            }

            public event UnityAction<int, string> PurchaseFinished;

            public event UnityAction<string> ItemConsumed;

            public event UnityAction<string> HasPendingPurchase;

            private void onInitialized()
            {
            }

            private void onPurchaseFinished(int result, string data, string signature)
            {
                var task = UnityThreading.Task.Create(PurchaseFinished_);
                // The result and the formatted purchase string travel as a two-element object
                // array, which PurchaseFinished_ unpacks in the same order.
                task.UserData = new object[] { result, GeneratePurchaseParam(data, signature) };
                global::UnityThreadHelper.Dispatcher.Dispatch(task);
            }

            private void onItemConsumed(string token)
            {
                var task = UnityThreading.Task.Create(ItemConsumed_);
                task.UserData = token;
                global::UnityThreadHelper.Dispatcher.Dispatch(task);
            }

            private void hasPendingPurchase(string data, string signature)
            {
                var task = UnityThreading.Task.Create(HasPendingPurchase_);
                task.UserData = GeneratePurchaseParam(data, signature);
                global::UnityThreadHelper.Dispatcher.Dispatch(task);
            }

            private void PurchaseFinished_(UnityThreading.Task task)
            {
                if (PurchaseFinished != null)
                {
                    object[] pair = task.UserData as object[];
                    PurchaseFinished((int)pair[0], (string)pair[1]);
                }
            }

            private void ItemConsumed_(UnityThreading.Task task)
            {
                if (ItemConsumed != null) ItemConsumed((string)task.UserData);
            }

            private void HasPendingPurchase_(UnityThreading.Task task)
            {
                if (HasPendingPurchase != null) HasPendingPurchase((string)task.UserData);
            }

            /// <summary>
            /// Escapes quotes inside data and wraps both values in nested brackets; for example,
            /// data {"a":1} and signature S give [["{\"a\":1}"],["S"]].
            /// </summary>
            private static string GeneratePurchaseParam(string data, string signature)
            {
                return string.Format("[[\"{0}\"],[\"{1}\"]]", data.Replace("\"", "\\\""), signature);
            }
        }

        /// <summary>
        /// Proxy for the Java PurchaseDialogListener; purchaseFinished forwards the result code and
        /// the JSON string through the dispatcher to PurchaseFinished.
        /// </summary>
        private class PurchaseDialogListener : AndroidJavaProxy
        {
            public PurchaseDialogListener()
                : base("com.ixvirex.purchase.v3.PurchaseDialog$PurchaseDialogListener")
            {
            }

            public event UnityAction<int, string> PurchaseFinished;

            private void purchaseFinished(int result, string data)
            {
                var task = UnityThreading.Task.Create(OnPurchaseFinished);
                task.UserData = new object[] { result, data };
                global::UnityThreadHelper.Dispatcher.Dispatch(task);
            }

            private void OnPurchaseFinished(UnityThreading.Task task)
            {
                if (PurchaseFinished != null)
                {
                    object[] pair = task.UserData as object[];
                    PurchaseFinished((int)pair[0], (string)pair[1]);
                }
            }
        }

        /// <summary>
        /// 建立支付對話
        /// </summary>
        private void CreatePurchaseDialog()
        {
            // Runs on the Android UI thread, posted by Initialize; it passes the current activity
            // and the listener that Initialize created just before posting.
            mPurchaseDialog = new AndroidJavaObject("com.ixvirex.purchase.v3.PurchaseDialog"
                                                , new AndroidJavaClass("com/unity3d/player/UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
                                                , mPurchaseDialogListener);
        }

        #endregion PurchaseDialogListener

        #region SystemEvent

        /// <summary>
        /// Forwards Unity's pause state to the dialog, but only when the dialog exists and its Java
        /// object is still live.
        /// </summary>
        public void HandleAppPause(bool paused)
        {
            if ((mPurchaseDialog != null) && (mPurchaseDialog.GetRawObject() != IntPtr.Zero))
            {
                mPurchaseDialog.Call("onApplicationPause", paused);
            }
        }

        /// <summary>
        /// Lets the Java dialog run its onDestroy cleanup on quit, with the same existence check as
        /// HandleAppPause.
        /// </summary>
        public void HandleAppQuit()
        {
            if ((mPurchaseDialog != null) && (mPurchaseDialog.GetRawObject() != IntPtr.Zero))
            {
                mPurchaseDialog.Call("onDestroy");
            }
        }

        #endregion SystemEvent
    }
}
