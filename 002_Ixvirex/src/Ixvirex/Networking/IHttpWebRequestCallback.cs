/*
 * A callback contract for an HTTP request. Every method passes the request it concerns, so one
 * receiver can serve several requests, and each data chunk arrives as a buffer plus a count of
 * bytes read.
 */
using System;
using System.Net;

namespace Ixvirex.Networking
{
    /// <summary>What HttpWebRequestHelper's worker thread reports to its owner.</summary>
    public interface IHttpWebRequestCallback
    {
        void DidReceiveResponse(HttpWebRequest request, HttpWebResponse response);
        void DidReceiveData(HttpWebRequest request, int bytesRead, byte[] data);
        void DidFinishLoading(HttpWebRequest request);
        void DidConnectFail(HttpWebRequest request, Exception exception);
    }
}
