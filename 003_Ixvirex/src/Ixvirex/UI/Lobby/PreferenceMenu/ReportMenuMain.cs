/*
 * Shows the customer-service report page inside an embedded web view. Show announces that a
 * web-view page is open, clears the view, blocks team invites and starts a coroutine. The
 * coroutine sends a request with client, device, session and language parameters, waits for it,
 * then opens the request's URL in the web view. Hide stops that coroutine if it is still tracked,
 * hides the view, disables the canvas, allows invites again and announces that the web-view page
 * has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class ReportMenuMain : PanelEx
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private CommonWebViewPage m_WebView;
        private Coroutine m_EscapeUrlRoutine;

        protected override void Awake() 
        {
            base.Awake();

            // The page starts invisible and ignores raycasts until Show enables it.
            m_Canvas.enabled = false;
            m_CanvasGroup.alpha = 0f;
            m_CanvasGroup.blocksRaycasts = false;
        }

        public override void Show (params object[] args)
        {
			LobbyEventDispatcher.OnWebViewPage(true);
            m_WebView.Clear();
            // The coroutine handle is kept so that a Hide arriving before the request finishes can
            // stop it before the web view is shown.
            m_EscapeUrlRoutine = StartCoroutine(EscapeUrl_co(ClientData.Instance.GetServiceReportURL()));
            // This is static state shared with the team-invite panel. Hide sets it back to true,
            // so Show and Hide must be called in pairs.
            TeamInvitePanel.CanBeInvited = false;
            m_Canvas.enabled = true;
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.blocksRaycasts = true;
        }

        public override void Hide ()
        {
            // The field is null if Hide runs before any Show.
            if (m_EscapeUrlRoutine != null)
            {
                StopCoroutine(m_EscapeUrlRoutine);
                m_EscapeUrlRoutine = null;
            }
            m_WebView.Hide();

            m_Canvas.enabled = false;
            m_CanvasGroup.alpha = 1f;
            m_CanvasGroup.blocksRaycasts = false;
            TeamInvitePanel.CanBeInvited = true;
			LobbyEventDispatcher.OnWebViewPage(false);
        }

        /// <summary>
        /// Parses the response only to log the outcome. Whether parsing succeeds, returns null or
        /// throws, execution goes on to open the web view.
        /// </summary>
        private System.Collections.IEnumerator EscapeUrl_co(string _url)
        {
            var escapeUrl = new UnityHttpRequest(Undead.Instance, _url);

            escapeUrl.SetParam("game", "280");
            escapeUrl.SetParam("client_ver", Platform.getAppVersion());
            escapeUrl.SetParam("os", SystemInfo.operatingSystem);
            escapeUrl.SetParam("dev", Platform.getDeviceType());
            // Sends the current session key along with the request.
            escapeUrl.SetParam("PSKEY", ClientData.Instance.SessionKey);
            escapeUrl.SetParam("appid", Platform.getAppBundleId());
            escapeUrl.SetParam("device", Platform.getDeviceDetail());
            escapeUrl.SetParam("lang", Tools._String.IETF_LanguageTag(PlayerPrefsManager.Localization.Value));
            // Random.Range on ints excludes the upper bound, so the value lies between 0 and
            // 999998.
            escapeUrl.SetParam("rand", UnityEngine.Random.Range(0,999999).ToString());
            escapeUrl.Submit(15f);
            
            // The response is read only after this wait has finished.
            yield return escapeUrl.Wait();
            
            try
            {
                if (escapeUrl.WWW.error == null)
                {                
                    // A body that parses as a JSON array leads only to a success log line.
                    var jdata = JsonFx.Json.JsonReader.Deserialize<List<object>>(escapeUrl.WWW.text);
                    if (jdata != null)
                    {
                        DebugHelper.Log("ReportUrl, It is successful");
                    }
                }
            }
            catch 
            {
                // Logs whether the request had finished when the exception was raised.
                if (escapeUrl != null && escapeUrl.WWW != null)
                {
                    if (escapeUrl.WWW.isDone)
                    {
                        DebugHelper.Log("ReportUrl, It is done");
                    }
                    else
                    {
                        DebugHelper.Log("ReportUrl, It isn't done");
                    }
                }
                else
                {
                    DebugHelper.Log("ReportUrl, It is null");
                }
            }

            // Opens the URL reported by the request object, with false as the second argument.
            m_WebView.Show(escapeUrl.WWW.url, false);
        }
        

    }

   
}
