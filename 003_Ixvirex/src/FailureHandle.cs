/*
 * Shows a failure dialog, uploads a diagnostic report in the background, and lets the player
 * reload. Show fills in the title and message, enables the canvas and starts Send_co. Send_co
 * builds a text report from the server setting, app version, account and collected logs, then
 * gzips and Base64-encodes it and posts it as form parameters. It then waits until a success or
 * failure callback arrives. The reload button disconnects any live connection and returns to the
 * Launcher scene, passing along the dialog's title and message.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Ixvirex;
using Ixvirex.Networking;

public class FailureHandle : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private Text m_Title;

    [SerializeField]
    private Text m_Context;

    [SerializeField]
    private Button m_BtnReload;

    private void Awake()
    {
        // The listener is added once here, and all listeners are cleared in OnDestroy.
        m_BtnReload.onClick.AddListener(OnReloadClick);
    }

    private void OnDestroy()
    {
        m_BtnReload.onClick.RemoveAllListeners();
    }

    private void OnReloadClick()
    {
        // A connection is torn down only if a manager exists and is not already disconnected;
        // otherwise control goes straight to the scene switch.
        if (NetworkManager.Instance != null && NetworkManager.Instance.ConnectionStatus != ConnectionState.Disconnected)
        {
            NetworkManager.Instance.Disconnect();
        }

        // The title and message currently on screen go to the Launcher scene as one string,
        // prefixed with the class name.
        string f = string.Format("FailureHandle, {0}, {1}", m_Title.text, m_Context.text);
        SceneSwitch.SwitchTo("Launcher", f);
    }

    public void Show(string _title, string _context)
    {
        m_Title.text = _title;
        m_Context.text = _context;

        m_Canvas.enabled = true;

        StartCoroutine(Send_co());
    }

    private IEnumerator Send_co()
    {
        // Unity's integer Random.Range excludes its maximum, so this is always a 7-digit value
        // from 1000000 to 9999998, sent as the SN parameter.
        int serverId = Random.Range(1000000, 9999999);

        StringBuilder str = new StringBuilder();
        str.AppendLine(string.Format("server:{0}", Param.Data.testServer));
        str.AppendLine(string.Format("version:{0}", Platform.getAppVersion()));
        str.AppendLine(string.Format("account:{0}", (ClientData.Instance == null) ? "N/A" : ClientData.Instance.Account));

        // The output style is chosen before the log is formatted, so it applies to the AllLog
        // text.
        LogBuilder.UseOutputStyle();

        str.AppendLine(LogBuilder.Log(LogManager.AllLog));

        yield return null;

        byte[] uncompress = System.Text.Encoding.UTF8.GetBytes(str.ToString());
        byte[] compressed = GZIPCompress(uncompress);
        // Base64 turns the gzip bytes into text that can be stored under the "log" key of the JSON
        // extra parameter.
        string finalmsg = System.Convert.ToBase64String(compressed);

        Hashtable _hash = new Hashtable();
        _hash["log"] = finalmsg;

        UnityHttpRequest request = new UnityHttpRequest(Undead.Instance, "http://www.issuelog.example/.cgi27?", UnityHttpRequest.emHttpMethod.Post);
        request.SetParam("serverIP", "255.255.255.255");
        request.SetParam("act", "add_unity_A9_issue_log");
        request.SetParam("issue", "2016");
        request.SetParam("isTest", "0");
        request.SetParam("SN", serverId.ToString());
        request.SetParam("extra", MiniJSON.Encode(_hash));
        request.Submit(15f);

        bool _isDone = false;
        request.Event_RequestSuccess += (UnityHttpRequest r, WWW w) =>
        {
            _isDone = true;
            DebugHelper.LogError(string.Concat("傳送成功 : ", r.WWW.text));
        };

        request.Event_RequestFail += (UnityHttpRequest r, string e) =>
        {
            _isDone = true;
            DebugHelper.LogError("傳送失敗");
        };

        // The coroutine stays alive, checking once per frame, until either callback sets the flag.
        while (_isDone == false)
        {
            yield return null;
        }
    }

    static byte[] GZIPCompress(byte[] data)
    {
        using (var compressedStream = new System.IO.MemoryStream())
        using (var zipStream = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(compressedStream))
        {

            zipStream.Write(data, 0, data.Length);
            // Closing flushes the remaining compressed data and the gzip trailer into the memory
            // stream before ToArray reads it; ToArray still works on a closed MemoryStream.
            zipStream.Close();
            return compressedStream.ToArray();
        }

    }
}
