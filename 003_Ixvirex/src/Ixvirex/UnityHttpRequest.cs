using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// One HTTP request over WWW, run as a coroutine on its host: parameters go in the query (GET)
    /// or in a form (POST). Submit may be called again, e.g. after changing Url for a fallback host.
    /// </summary>
    public class UnityHttpRequest
    {
        public enum emHttpMethod
        {
            Get,
            Post
        }

        private readonly MonoBehaviour mHost;
        private readonly emHttpMethod mMethod;
        private readonly Dictionary<string, string> mParams = new Dictionary<string, string>();
        private bool mIsDone;

        public event Action<UnityHttpRequest, WWW> Event_RequestSuccess = delegate { };
        public event Action<UnityHttpRequest, string> Event_RequestFail = delegate { };

        public UnityHttpRequest(MonoBehaviour _host, string _url, emHttpMethod _method = emHttpMethod.Get)
        {
            mHost = _host;
            Url = _url;
            mMethod = _method;
        }

        public string Url { get; set; }

        /// <summary>Adds a random "rand" parameter so no cache answers the request.</summary>
        public bool AppendRandomStringForRefresh { get; set; }

        /// <summary>The last request sent; null before Submit.</summary>
        public WWW WWW { get; private set; }

        public void SetParam(string _key, string _value)
        {
            mParams[_key] = _value ?? string.Empty;
        }

        public void Submit(float _timeout)
        {
            mIsDone = false;
            if (AppendRandomStringForRefresh)
            {
                SetParam("rand", UnityEngine.Random.Range(0, 1000000).ToString());
            }

            if (mMethod == emHttpMethod.Post && mParams.Count > 0)
            {
                WWWForm form = new WWWForm();
                foreach (var pair in mParams)
                {
                    form.AddField(pair.Key, pair.Value);
                }
                WWW = new WWW(Url, form);
            }
            else
            {
                StringBuilder sb = new StringBuilder(Url);
                char sep = Url.Contains("?") ? '&' : '?';
                foreach (var pair in mParams)
                {
                    sb.Append(sep).Append(WWW.EscapeURL(pair.Key)).Append('=').Append(WWW.EscapeURL(pair.Value));
                    sep = '&';
                }
                WWW = new WWW(sb.ToString());
            }
            mHost.StartCoroutine(Request_co(WWW, _timeout));
        }

        /// <summary>Yield on this to wait until the request has finished, failed or timed out.</summary>
        public Coroutine Wait()
        {
            return mHost.StartCoroutine(Wait_co());
        }

        private IEnumerator Wait_co()
        {
            while (!mIsDone)
            {
                yield return null;
            }
        }

        private IEnumerator Request_co(WWW _www, float _timeout)
        {
            float endTime = Time.realtimeSinceStartup + _timeout;
            while (!_www.isDone && Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }

            // A newer Submit has replaced this request; its own coroutine reports.
            if (_www != WWW)
            {
                yield break;
            }

            mIsDone = true;
            if (!_www.isDone)
            {
                Event_RequestFail(this, "timeout");
            }
            else if (!string.IsNullOrEmpty(_www.error))
            {
                Event_RequestFail(this, _www.error);
            }
            else
            {
                Event_RequestSuccess(this, _www);
            }
        }
    }
}
