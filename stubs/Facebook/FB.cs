// Stand-in for the Facebook SDK for Unity (namespace Facebook.Unity). The SDK starts, but no one
// is ever logged in: a login answers "cancelled", and Graph API calls and app requests answer
// with an error.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }
    public enum OGActionType { SEND, ASKFOR, TURN }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public Result(bool cancelled, string error)
        {
            Cancelled = cancelled;
            Error = error;
            RawResult = string.Empty;
            ResultDictionary = new Dictionary<string, object>();
        }

        public string Error { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public AccessToken AccessToken { get { return null; } }
    }

    public static class FB
    {
        private const string NotLoggedIn = "Not logged in";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            // Always false in this stub; the SDK answers true while a current access token holds.
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            // Calls back at once inside Init; the SDK calls back only after its setup finishes.
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // No dialog opens here and every login comes back cancelled; the SDK shows its login
            // dialog.
            if (callback != null) callback(new Result(true, null));
        }

        public static void LogOut() { }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null) callback(new Result(false, NotLoggedIn));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null) callback(new Result(false, NotLoggedIn));
        }
    }
}
