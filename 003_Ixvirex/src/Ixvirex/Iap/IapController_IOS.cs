/*
 * Runs iOS in-app purchases by pairing game-server commands with native store calls.
 * RefreshPayItems asks the server for the bill plan and fills PayItemSetting. It then sends the
 * product IDs to the native store and waits for the Undead price callback before raising
 * OnRefreshed. BuyProduct asks the server for a token with ios_bill_pre, keeps it in mCurrentEnc
 * and starts the native purchase. When Undead reports a completed transaction, the token, receipt
 * and product ID go back to the server, and on success the native transaction is finished and the
 * wallet is refreshed. Initialize replays transactions that Undead cached earlier, one at a time,
 * before raising OnInitialized.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using JsonFx.Json;
using Ixvirex.UI;

namespace Ixvirex.Iap
{
    /// <summary>
    /// iOS
    /// </summary>
    class IapController_IOS : IIapController
    {
        public event Action<string> OnInitialized;
        public event Action<string> OnInitializeFailed;
        public event Action<string> OnPurchaseFailed;
        /// <summary>
        /// Raised at the end of every refresh attempt with a success flag and this controller,
        /// whether it timed out, the server refused the plan, or the store returned prices.
        /// </summary>
        public event Action<bool, IIapController> OnRefreshed;
        public event Action<string> ProcessPurchase;
        public event Action OnPurchaseSuccess;

        /// <summary>
        /// The "__Internal" entry points are native functions linked into the iOS player binary,
        /// not a separate library; their results come back asynchronously through Undead events.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void GSStore_sendAppleProductRequest(string json);

        [DllImport("__Internal")]
        private static extern void GSStore_buyByProductID(string productID);

        [DllImport("__Internal")]
        private static extern void GSStore_finishByProductID(string productID);

        /// <summary>
        /// Cleared at the start of each refresh, filled from the server's product list, then
        /// updated with prices from the store reply.
        /// </summary>
        private PayItemSetting mPayItemSetting=new PayItemSetting();
        /// <summary>
        /// Token returned by a successful ios_bill_pre reply; it is the first element sent with
        /// ios_bill_done64. Initialize empties it, but completing a purchase does not.
        /// </summary>
        private string mCurrentEnc = string.Empty;
        /// <summary>
        /// Pending completion command; SendTransactionData sends it and then empties it.
        /// </summary>
        private string mTransactionCmd = string.Empty;

        // ==========
        // Public
        // ==========

        public PayItemSetting PayItemSetting { get { return this.mPayItemSetting; } }

        /// <summary>
        /// The finalizer detaches the handlers that may still be registered on ClientData and
        /// Undead, and runs only when the garbage collector collects this instance.
        /// </summary>
        ~IapController_IOS()
        {
            if (ClientData.Instance != null)
            {
                ClientData.Instance.Event_ios_bill_pre -= this.Instance_Event_ios_bill_pre;
                ClientData.Instance.Event_ios_bill_done -= this.Instance_Event_ios_bill_done;
            }

            Undead.Event_OnUpdateAppleProduct -= Undead_Event_OnUpdateAppleProduct;       
        }

        /// <summary>
        /// The server handler is attached before the request so a quick reply is not missed. The
        /// native purchase starts at once without waiting for the token, so a completion can arrive
        /// while mCurrentEnc is still empty, which the completion handler only logs.
        /// </summary>
        public void BuyProduct(IProductDefinition p)
        {
            ClientData.Instance.Event_ios_bill_pre += this.Instance_Event_ios_bill_pre;
            // The server receives the product's Index, not its store ProductId; for example Index
            // 3 gives ios_bill_pre ["3"].
            string cmd = string.Format("ios_bill_pre [\"{0}\"]", p.Index);
            SocketRequestFactory
                .Create(SocketReqMode.OneShot, cmd)
                .SetContent(Localization.Get("介面文字/取得資訊中", "loading..."))
                .Send();


            // Each purchase adds the completion handler again, and nothing here removes it.
            Undead.Event_OnCompleteTransaction += this.Undead_Event_OnCompleteTransaction;

            DebugHelper.LogFormat("call GSStore_buyByProductID : {0}", p.ProductId);
            GSStore_buyByProductID(p.ProductId);
        }

        public void Initialize()
        {
            mCurrentEnc = string.Empty;

            Undead.Event_OnFailedTransaction += Undead_Event_OnFailedTransaction;

            // The pending-transaction check is a coroutine because it waits for one server reply
            // per cached transaction.
            Undead.StartCo(CheckUncompeletedTransaction_co());
        }

        public void HandleAppQuit()
        {
            DebugHelper.Log("HandleAppQuit");
        }

        public void HandleAppPause(bool pause)
        {
            DebugHelper.Log("HandleAppPause");
        }

        public void RefreshPayItems()
        {
            mPayItemSetting.Clear();
            string cmd = "iapp_bill_plan";

            ClientData.Instance.Event_iapp_bill_plan += On_Event_iapp_bill_plan;
            SocketRequestFactory
                .Create(SocketReqMode.Default, cmd)
                .SetContent(Localization.Get("介面文字/取得商品資訊中", "loading..."))
                .SetCallBack(On_iapp_bill_plan_Timeout)
                .Send();
        }

        /// <summary>
        /// On timeout the plan handler is removed so a late reply is ignored, and the refresh
        /// reports failure.
        /// </summary>
        private void On_iapp_bill_plan_Timeout()
        {
            ClientData.Instance.Event_iapp_bill_plan -= On_Event_iapp_bill_plan;
            EndRefresh(false);
        }

        /// <summary>
        /// The server result code 1 means success; any other value ends the refresh as a failure
        /// before the store is asked for anything.
        /// </summary>
        private void On_Event_iapp_bill_plan(int result, IList<IProductDefinition> products)
        {
            LobbyModal.Instance.LoadingModal.Hide();
            ClientData.Instance.Event_iapp_bill_plan -= On_Event_iapp_bill_plan;

            // 結果成功
            if (result != 1)
            {
                EndRefresh(false);
                return;
            }

            // 付費項目成功
            mPayItemSetting.Init(products);

            // iOS Refresh
            List<object> list = new List<object>();
            // Product IDs are sent in server order as a JSON array, for example two products
            // become ["id1","id2"].
            for (int i = 0; i < products.Count; i++)
            {
                list.Add(products[i].ProductId);
            }


            // Subscribed before the native call so the price reply cannot be missed; the handler
            // removes itself on first call.
            Undead.Event_OnUpdateAppleProduct += Undead_Event_OnUpdateAppleProduct;
            string json = MiniJSON.Encode(list.ToArray());
            DebugHelper.LogFormat("call GSStore_sendAppleProductRequest : {0}", json);
            GSStore_sendAppleProductRequest(json);
        }

        private void Undead_Event_OnUpdateAppleProduct(string json)
        {
            Undead.Event_OnUpdateAppleProduct -= Undead_Event_OnUpdateAppleProduct;

            // The native reply is a flat JSON object of string values, handed as-is to
            // RefreshPrice.
            var dict = JsonReader.Deserialize<Dictionary<string, string>>(json);
            mPayItemSetting.RefreshPrice(dict);
            EndRefresh(true);
        }

        private void EndRefresh(bool _isOk)
        {
            if (OnRefreshed != null)
                OnRefreshed(_isOk, this);
        }

        // =============
        // Private
        // =============

        void Instance_Event_ios_bill_pre(bool result, string data)
        {
            // The handler unsubscribes first so it fires once per BuyProduct. On success the data
            // is stored as the token for the coming completion; on failure it is shown as an
            // error.
            ClientData.Instance.Event_ios_bill_pre -= this.Instance_Event_ios_bill_pre;
            LobbyModal.Instance.LoadingModal.Hide();
            if (result)
            {
                mCurrentEnc = data;
            }
            else
            {
                ErrorHandler.ShowError(data);
            }
        }

        private void Undead_Event_OnCompleteTransaction(string _msg)
        {
            // Missing ProductID or Receipt fields default to empty strings, so a malformed message
            // still produces a command.
            var dict = JsonReader.Deserialize<Dictionary<string, object>>(_msg);
            string productId = dict.GetStringValue("ProductID", string.Empty);
            string receipt = dict.GetStringValue("Receipt", string.Empty);

            if (string.IsNullOrEmpty(mCurrentEnc))
            {
                DebugHelper.Log("current ENC is Null");
            }

            // Array order is fixed as token, receipt, product ID, giving for example
            // ios_bill_done64 ["tok","rcpt","pid"].
            ArrayList arr = MiniJSON.CreateArray();
            arr.Add(mCurrentEnc);
            arr.Add(receipt);
            arr.Add(productId);

            ClientData.Instance.Event_ios_bill_done += this.Instance_Event_ios_bill_done;
            mTransactionCmd = string.Format("ios_bill_done64 {0}", MiniJSON.Encode(arr));
            SendTransactionData();
        }

        void Instance_Event_ios_bill_done(bool result, string data)
        {
            RequestBase.HideUI();
            // On success the server's data is the product ID, passed to the native finish call so
            // the store transaction is closed. The wallet is then reloaded quietly. On failure the
            // error is shown and OnPurchaseFailed is raised.
            ClientData.Instance.Event_ios_bill_done -= this.Instance_Event_ios_bill_done;
            if (result)
            {
                // data is productId
                DebugHelper.LogFormat("call GSStore_finishByProductID : {0}", data);
                GSStore_finishByProductID(data);

                SocketRequestFactory
                    .Create(SocketReqMode.Background, "wallet")
                    .Send();
            }
            else
            {
                ErrorHandler.ShowError(data);

                if (OnPurchaseFailed != null)
                    OnPurchaseFailed(data);
            }
        }

        /// <summary>
        /// Sends in Important mode and then empties the command, so a second call without a new
        /// transaction only logs a warning.
        /// </summary>
        private void SendTransactionData()
        {
            if (string.IsNullOrEmpty(mTransactionCmd))
            {
                DebugHelper.LogWarning("沒有東西可傳!!");
                return;
            }

            SocketRequestFactory.Create(SocketReqMode.Important, mTransactionCmd).Send();
            mTransactionCmd = string.Empty;
        }

        /// <summary>
        /// Native purchase failures are logged and forwarded to OnPurchaseFailed with the native
        /// error text.
        /// </summary>
        void Undead_Event_OnFailedTransaction(string err)
        {
            DebugHelper.LogErrorFormat("FailedTransaction:{0}",err);

            if (OnPurchaseFailed != null)
                OnPurchaseFailed(err);
        }

        /// <summary>
        /// For each cached message the wait on "ios_bill_done" is registered before the command is
        /// sent, so a fast reply cannot slip past. Each transaction waits for its reply before the
        /// next one starts. The list is cleared only after all replies, and OnInitialized is raised
        /// even when nothing was cached.
        /// </summary>
        private IEnumerator CheckUncompeletedTransaction_co()
        {
            if(Undead.CachedCompleteTransactionList.Count>0)
            {
                LobbyModal.Instance.LoadingModal.Show("多國語言/處理未完成交易");
                for(int i=0;i< Undead.CachedCompleteTransactionList.Count;i++)
                {
                    string msg = Undead.CachedCompleteTransactionList[i];
                    var waitUnit = ClientData.Instance.WaitCommand("ios_bill_done");
                    Undead_Event_OnCompleteTransaction(msg);
                    yield return waitUnit.Wait();
                }
                Undead.CachedCompleteTransactionList.Clear();
                LobbyModal.Instance.LoadingModal.Hide();
            }

            if (OnInitialized != null)
                OnInitialized("is ok");
        }
    }
}
