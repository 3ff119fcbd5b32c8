/*
 * Posts image bytes as the multipart field "image" to a fixed upload endpoint. The session key
 * goes in the query, and a test parameter is added for servers other than "online". A reply counts
 * as success only when its JSON has result equal to 1; then the returned url is applied to the
 * user's mugshot and Event_Completed fires. Any other reply, or a network error, shows an error
 * through ErrorHandler and fires Event_Failed. A new Upload call stops the previous upload first.
 */
using System;
using System.Collections;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex.UI.Lobby.HeadIconUpload
{
    public class IconUploader
    {
        private const string URL = "https://www.photo-host.example/personalpage/upload.ace.php";

        private Coroutine mCoroutine;

        public IconUploader()
        {
        }



        public void Upload(byte[] _data)
        {
            // Stopping the earlier upload keeps its reply from firing events after the new upload
            // has started.
            if (this.mCoroutine != null)
                Undead.StopCo(this.mCoroutine);
            this.mCoroutine = Undead.StartCo(StartUpload(_data));
        }
        private IEnumerator StartUpload(byte[] _data)
        {
            var _url = string.Format("{0}?PSKEY={1}", URL, ClientData.Instance.SessionKey);
            // With Param.Server "dev", the query ends in "?PSKEY=<key>&test=dev"; an empty server
            // or "online" adds nothing.
            if (!string.IsNullOrEmpty(Param.Server) && Param.Server != "online")
                _url = string.Format("{0}&test={1}", _url, Param.Server);
            DebugHelper.LogFormat("upload url:{0}", URL);

            var _form = new WWWForm();
            _form.AddBinaryData("image", _data);
            var _handler = new WWW(_url, _form);
            yield return _handler;

            if (_handler.isDone && string.IsNullOrEmpty(_handler.error))
            {
                // The reply is expected to be a JSON object. If the body is not one, dict is empty
                // and the reply counts as failure below.
                System.Collections.Generic.Dictionary<string, object> dict = null;
                try
                {
                    dict = JsonFx.Json.JsonReader.Deserialize(_handler.text) as System.Collections.Generic.Dictionary<string, object>;
                }
                catch (Exception)
                {
                }
                if (dict == null)
                    dict = new System.Collections.Generic.Dictionary<string, object>();
                // The result must be exactly 1; a missing key reads as the default 0 and counts as
                // a failure.
                var _result = dict.GetIntValue("result", 0) == 1 ? true : false;
                if (_result)
                {
                    //上傳成功
                    var _resultURL = dict.GetStringValue("url", string.Empty);
                    ClientData.Instance.UserData.mugshot.Change(_resultURL);

                    DebugHelper.LogFormat("photo uploaded, size:{0}, url:{1}", _data.Length, _resultURL);
                    if (this.Event_Completed != null)
                        this.Event_Completed();
                }
                else
                {
                    //回傳失敗
                    var _errorMessage = dict.GetStringValue("err", string.Empty);

                    //錯誤處理
                    ErrorHandler.ShowError(_errorMessage);
                    if (this.Event_Failed != null)
                        this.Event_Failed();
                }
            }
            else
            {
                //網路失敗
                ErrorHandler.ShowError("E0271");
                DebugHelper.LogErrorFormat("photo upload error:" + _handler.error);
                if (this.Event_Failed != null)
                    this.Event_Failed();
            }
        }

        public Action Event_Completed;
        public Action Event_Failed;
    }
}
