/*
 * Uploads the collected client log to a remote collector and shows progress on its own canvas.
 * Init must run once to wire the confirm and send buttons; Show only reveals the canvas. Pressing
 * send starts Send_co through Undead.StartCo unless a send is already in progress. Send_co builds
 * a text report from the comment box, server, app version, account and LogManager.AllLog, then
 * gzips it, Base64-encodes it and posts it. The progress bar moves through 0, 0.4 and 0.5, then
 * follows upload progress up to 1.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections;

using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.GZip;

namespace Ixvirex.DebugTools.Log
{
    class LogSender : MonoBehaviour
    {
        #region interface
        public bool IsSending { get; set; }

        public void Init()
        {
            m_ConfirmBtn.onClick.AddListener(OnConfirm);
            m_SendBtn.onClick.AddListener(OnSend);
        }
        void OnConfirm()
        {
            m_RootCanvas.SetActiveWithAlpha(false);
        }
        void OnSend()
        {
            Send();
        }
        public void Show()
        {
            m_RootCanvas.SetActiveWithAlpha(true);
        }
        YieldInstruction Send()
        {
            // While IsSending is true, a second press returns null and does nothing; otherwise the
            // coroutine is run through Undead.StartCo instead of on this component.
            if (IsSending)
                return null;
            else
                return Undead.StartCo(Send_co());
        }
        #endregion

        #region view
        [SerializeField]
        CanvasGroup m_RootCanvas;

        [SerializeField]
        Slider m_ProgressBar;
        [SerializeField]
        Text m_Info;
        [SerializeField]
        Button m_SendBtn;
        [SerializeField]
        Button m_ConfirmBtn;
        [SerializeField]
        InputField m_CommentInput;
        #endregion

        #region logic
        IEnumerator Send_co()
        {
            m_RootCanvas.SetActiveWithAlpha(true);
            IsSending = true;
            // The canvas stays non-interactive until the request ends, which keeps the send and
            // confirm buttons from being pressed mid-send.
            m_RootCanvas.interactable = false;

            UpdatePregress(0);
            SetInfo("資料建構中...");

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(m_CommentInput.text);
            sb.AppendLine(string.Format("server:{0}", Param.Data.testServer));
            sb.AppendLine(string.Format("version:{0}", Platform.getAppVersion()));
            sb.AppendLine(string.Format("account:{0}", ClientData.Instance == null ? "N/A" : ClientData.Instance.Account));
            // Selects the output style right before the whole log list is formatted into the
            // report.
            LogBuilder.UseOutputStyle();
            sb.AppendLine(LogBuilder.Log(LogManager.AllLog));

            UpdatePregress(0.4f);
            SetInfo("準備傳送資料...");

            // Yields one frame so the bar and info text set above are drawn before compression and
            // the request start.
            yield return null;

            // 壓縮
            byte[] uncompressed = Encoding.UTF8.GetBytes(sb.ToString());
            // The gzip bytes are Base64-encoded because they are sent as a text form parameter.
            byte[] compressed = GZIPCompress(uncompressed);
            string finalMsg = Convert.ToBase64String(compressed);

            UnityHttpRequest req = new UnityHttpRequest(Undead.Instance, "https://logcollector.example/.cgi280?act=log_client", UnityHttpRequest.emHttpMethod.Post);
            // The act value is sent both in the request address and as a posted parameter.
            req.SetParam("act", "log_client");
            req.SetParam("gid", Platform.getUUID());
            req.SetParam("userid", ClientData.Instance == null ? string.Empty : ClientData.Instance.Account);
            req.SetParam("data", finalMsg);
            req.Submit(15);

            UpdatePregress(0.5f);
            SetInfo("傳送中...");

            // Set by either the success or the failure handler; the loop below polls it each
            // frame, so both outcomes end the wait.
            bool reqDone = false;

            req.Event_RequestSuccess += delegate (UnityHttpRequest r, WWW w)
            {
                string info = string.Format("傳送完成 : {0}\n回傳內容 : {1}", w.url, w.text);
                SetInfo(info);
                reqDone = true;
            };
            req.Event_RequestFail += delegate (UnityHttpRequest r, string e)
            {
                string info = string.Format("傳送失敗 : {0}", e);
                SetInfo(info);
                reqDone = true;
            };

            while(!reqDone)
            {
                // Maps upload progress into the upper half of the bar: an uploadProgress of 0.6
                // gives 0.5 + 0.5 × 0.6 = 0.8, and the bar holds at 0.5 until the WWW object
                // exists.
                float subProgress = 0.5f + 0.5f * (req.WWW == null ? 0 : req.WWW.uploadProgress);
                UpdatePregress(subProgress);
                yield return null;
            }

            UpdatePregress(1);
            m_RootCanvas.interactable = true;

            // Cleared only after the request has finished and the canvas is interactive again, so
            // Send accepts a new press from here on.
            IsSending = false;
            yield break;
        }

        void UpdatePregress(float _v)
        {
            m_ProgressBar.normalizedValue = _v;
        }
        void SetInfo(string _info)
        {
            m_Info.text = _info;
        }
        /// <summary>
        /// Writes the whole input into a GZipOutputStream over a MemoryStream. The inner using
        /// block disposes the gzip stream, which writes the remaining compressed data and the
        /// trailer. ToArray then copies the buffer, and it still works on a closed MemoryStream.
        /// </summary>
        static byte[] GZIPCompress(byte[] data)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var zipStream = new GZipOutputStream(memoryStream))
                {
                    zipStream.Write(data, 0, data.Length);
                }
                return memoryStream.ToArray();
            }
        }
        #endregion
    }
}
