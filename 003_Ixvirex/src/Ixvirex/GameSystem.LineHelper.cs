using UnityEngine;

namespace Ixvirex
{
    class LineHelper : MonoBehaviour
    {
        /// <summary>
        /// Only opens the messaging app when its package is installed. Otherwise the user sees
        /// error code C0024.
        /// </summary>
        public static void CheckAndSend(string _msg)
        {
            var pkg = string.Empty;
            pkg = "jp.naver.line.android";
            if (Platform.haveInstalledApp(pkg))
            {
                Send(_msg);
            }
            else
            {
                ErrorHandler.ShowError("C0024");
            }
        }

        static void Send(string _msg)
        {
            // The message is URL-escaped so that spaces and symbols survive inside the URI path.
            var encodeMsg = WWW.EscapeURL(_msg);
            var uri = string.Format("line://msg/text/{0}", encodeMsg);
            Application.OpenURL(uri);
        }
    }
}
