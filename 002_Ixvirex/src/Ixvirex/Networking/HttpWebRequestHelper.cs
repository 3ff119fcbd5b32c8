/*
 * Runs one HttpWebRequest on its own background thread and reports its progress to an
 * IHttpWebRequestCallback, or to a no-op callback when none is given. StartRequest spawns the
 * thread. The thread gets the response, reads the body in 8 KB chunks, and signals response, data,
 * then finish or failure. Disconnect shares mCallback and mHttpWebRequest with that thread.
 */
namespace Ixvirex.Networking
{
    using System;
    using System.Net;
    using System.Threading;
    using UnityEngine;

    /// <summary>HttpWebRequest處理類別</summary>
    public sealed class HttpWebRequestHelper
    {
        /// <summary>緩衝區大小，8K</summary>
        private const uint INTERNAL_BUFFER_SIZE = 8192;

        /// <summary>HttpWebRequest</summary>
        private HttpWebRequest mHttpWebRequest;

        /// <summary>監聽HttpRequest事件</summary>
        private IHttpWebRequestCallback mCallback;

        public HttpWebRequestHelper
        (
            HttpWebRequest request,
            IHttpWebRequestCallback callback
        )
        {
            mHttpWebRequest = request;
            // A null callback becomes the shared no-op instance, so the worker thread can call
            // mCallback without null checks.
            mCallback = callback ?? DEFAULT_CALLBACK;
        }

        /// <summary>Connect方式之DEFAULT</summary>
        private static readonly IHttpWebRequestCallback DEFAULT_CALLBACK = new NullHttpCallback();

        /// <summary>斷線</summary>
        /// <param name="needCallback">是否需要回呼</param>
        public void Disconnect(bool needCallback)
        {
            if (needCallback == false)
            {
                // The worker reads mCallback before each event, so swapping it here silences every
                // later event, including the failure caused by the abort below.
                mCallback = DEFAULT_CALLBACK;
            }

            if (mHttpWebRequest != null)
            {
                mHttpWebRequest.Abort();
            }
            mHttpWebRequest = null;
        }

        /// <summary>開啟HttpWebRequest之執行緒</summary>
        public static void StartRequest(HttpWebRequestHelper helper)
        {
            var thread = new Thread(HttpRequestThreadProc);
            thread.Name = "HttpThread #" + thread.ManagedThreadId;
            thread.Start(helper);
        }

        /// <summary>HttpWebRequest之執行緒函式</summary>
        private static void HttpRequestThreadProc(object param)
        {
            //設置參數
            var helper = param as HttpWebRequestHelper;
            // Read once into a local, so Disconnect nulling the field does not affect a request
            // already running.
            var request = helper.mHttpWebRequest;

            // 获取响应
            try
            {
                var response = request.GetResponse() as HttpWebResponse;
                var responseStream = response.GetResponseStream();

                //Response事件
                helper.mCallback.DidReceiveResponse(request, response);

                int read;
                var data = new byte[INTERNAL_BUFFER_SIZE];
                // The same buffer is reused on every pass, and only its first read bytes are
                // valid. For example, a 20000-byte body takes at least three calls, none larger
                // than 8192 bytes.
                while ((read = responseStream.Read(data, 0, data.Length)) > 0)
                {
                    //收到資料
                    helper.mCallback.DidReceiveData(request, read, data);
                }

                response.Close();
                responseStream.Close();

                //Finish事件
                helper.mCallback.DidFinishLoading(request);
            }
            catch (Exception exception)
            {
                // Any exception from the request, the stream or a callback ends the transfer here,
                // even after response and data events were already sent.
                helper.mCallback.DidConnectFail(request, exception);
            }
        }

        /// <summary>null Callback</summary>
        private sealed class NullHttpCallback : IHttpWebRequestCallback
        {
            public void DidReceiveResponse(HttpWebRequest request, HttpWebResponse response)
            {
            }

            public void DidReceiveData(HttpWebRequest requst, int bytesRead, byte[] data)
            {
            }

            public void DidFinishLoading(HttpWebRequest request)
            {
            }

            public void DidConnectFail(HttpWebRequest request, Exception exception)
            {
            }
        }
    }
}
