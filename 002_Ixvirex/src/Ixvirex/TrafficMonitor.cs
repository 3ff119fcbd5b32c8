/*
 * Keeps the latest network payloads and posts them as one base64 form field to SLACK_URL when
 * rapid sync calls across several identities pass a threshold. All state lives in one static
 * instance built by Init, and every static entry point returns at once unless that instance is
 * still working. GetSyncData counts closely spaced calls and triggers SendRecord, which drains the
 * queue and switches the monitor off.
 */
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;

namespace Ixvirex
{
    public class TrafficMonitor
    {
        public const string SLACK_URL = "http://www.studio.example/gunsrushm/dump_to_slack.php";
        public const string SLACK_URL_TEST = "http://test.studio.example/gunsrushm/dump_to_slack.php";
        
        private bool mIsWorking = true;
        private Dictionary<int, csTimeRecord> mRoleSyncData = new Dictionary<int, csTimeRecord>();
        private Queue<byte[]> mBinaryTraffic = new Queue<byte[]>();
        /// <summary>
        /// Queue cap: enqueueing a 21st payload drops the oldest, so at most 20 are held.
        /// </summary>
        private int mMaxCount = 20;

        private TrafficMonitor(bool _isWorking)
        {
            mIsWorking = _isWorking;
            this.mBinaryTraffic = new Queue<byte[]>();
            this.mRoleSyncData = new Dictionary<int, csTimeRecord>();
        }

        #region Public static method
        private static TrafficMonitor Monitor = null;
        public static bool IsWorking
        {
            get
            {
                return Monitor != null && Monitor.mIsWorking;
            }
        }

        /// <summary>
        /// Replaces any earlier instance, discarding its queue and counters; calling it again is
        /// the only way to resume after a send.
        /// </summary>
        public static void Init(bool _isWorking)
        {
            TrafficMonitor.Monitor = new TrafficMonitor(_isWorking);
        }

        /// <summary>
        /// Stores the caller's array itself, so later writes to that buffer change what gets sent.
        /// </summary>
        public static void EnTrafficQueue(byte[] _byteData)
        {
            if (!IsWorking) return;

            Monitor.mBinaryTraffic.Enqueue(_byteData);
            if (Monitor.mBinaryTraffic.Count > Monitor.mMaxCount)
            {
                Monitor.mBinaryTraffic.Dequeue();
            }
        }

        public static void EnTrafficQueue(ArraySegment<byte> _byteData)
        {
            if (!IsWorking) return;

            // The segment is copied out so the record does not share its backing array.
            var tempArray = new byte[_byteData.Count];
            Array.Copy(_byteData.Array, _byteData.Offset, tempArray, 0, _byteData.Count);

            Monitor.mBinaryTraffic.Enqueue(tempArray);
            if (Monitor.mBinaryTraffic.Count > Monitor.mMaxCount)
            {
                Monitor.mBinaryTraffic.Dequeue();
            }
        }

        /// <summary>
        /// Returns nothing; it tracks how closely calls for each identity follow one another and
        /// may trigger a send.
        /// </summary>
        public static void GetSyncData(int _idenity)
        {
            if (!IsWorking) return;

            if (Monitor.mRoleSyncData.ContainsKey(_idenity))
            {
                // csTimeRecord is a class, so changes through preTick update the dictionary entry
                // without storing it back.
                csTimeRecord preTick = Monitor.mRoleSyncData[_idenity];
                // 10000 ticks is 1 ms. A call within 1 ms of the previous one adds to Count and a
                // slower one resets it; a new identity starts at 0, so its 32nd back-to-back call
                // is the first to push Count past 30.
                if ((DateTime.UtcNow.Ticks - preTick.TimeTick) < 10000L)
                {
                    preTick.Count++;
                }
                else
                {
                    preTick.Count = 0;
                }
                preTick.TimeTick = DateTime.UtcNow.Ticks;
            }
            else
            {
                Monitor.mRoleSyncData.Add(_idenity, new csTimeRecord { Count = 0, TimeTick = DateTime.UtcNow.Ticks });
            }

            if (Monitor.IsNeedSend())
            {
                Monitor.SendRecord();
            }
        }
        #endregion

        #region Non-static method

        public class csTimeRecord
        {
            public int Count;
            public long TimeTick;
        }

        private bool IsNeedSend()
        {
            if (!IsWorking) return false;

            csTimeRecord[] records = Monitor.mRoleSyncData.Values.ToArray();
            int total = 0;
            for (int i = 0; i < records.Length; i++)
            {
                // A send needs at least four identities whose Count is above 30 at the same time;
                // three flooding identities never trigger it.
                if (records[i].Count > 30)
                {
                    total++;
                }
            }

            if (total >= 4) return true;

            return false;
        }

        private void SendRecord()
        {
            if (!IsWorking) return;

            string content = string.Empty;
            // Payloads are written oldest first with nothing between them, so the sent data
            // carries no payload boundaries.
            MemoryStream stream = new MemoryStream();
            while (Monitor.mBinaryTraffic.Count > 0)
            {
                byte[] data = Monitor.mBinaryTraffic.Dequeue();
                stream.Write(data, 0, data.Length);
            }

            // URL-escaping the base64 keeps its + / = characters intact in the form-encoded body.
            string dataContent = WWW.EscapeURL(System.Convert.ToBase64String(stream.ToArray()));
            content = "content=" + dataContent;

            byte[] byteArray = Encoding.UTF8.GetBytes(content);
            HttpWebRequest webRequest = WebRequest.Create(new System.Uri(SLACK_URL)) as HttpWebRequest;

            webRequest.Method = "POST";
            webRequest.Timeout = 30000;
            webRequest.ContentType = "application/x-www-form-urlencoded";

            TrafficCallBack _callback = new TrafficCallBack();

            try
            {
                using (Stream dataStream = webRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
            }
            catch (Exception e)
            {
                // Only network and IO failures are absorbed and switch the monitor off; any other
                // exception propagates and leaves it working.
                if (!(e is WebException) && !(e is IOException)) throw;
                _callback.DidConnectFail(webRequest, e);
                mIsWorking = false;
                return;
            }

            HttpWebRequestHelper httpWebRequestHelper = new HttpWebRequestHelper(webRequest, _callback);
            HttpWebRequestHelper.StartRequest(httpWebRequestHelper);

            mIsWorking = false;
        }
        #endregion
    }

    /// <summary>
    /// Each callback only logs its event name through DebugHelper.Log, which is visible only at
    /// LogLevel.All; response data is ignored.
    /// </summary>
    public class TrafficCallBack : IHttpWebRequestCallback
    {
        public TrafficCallBack() { }

        public void DidReceiveResponse(HttpWebRequest request, HttpWebResponse response)
        {
            DebugHelper.Log("DidReceiveResponse");
        }

        public void DidReceiveData(HttpWebRequest requst, int bytesRead, byte[] data)
        {
            DebugHelper.Log("DidReceiveData");
        }

        public void DidFinishLoading(HttpWebRequest request)
        {
            DebugHelper.Log("DidFinishLoading");
        }

        public void DidConnectFail(HttpWebRequest request, Exception exception)
        {
            DebugHelper.Log("DidConnectFail");
        }
    }
}
