/*
 * Maps a `SocketReqMode` to the request class built for the command. An unhandled mode logs a
 * warning and falls back to `CancelableReq`, the same class used for Default.
 */
using Ixvirex.UI;


namespace Ixvirex
{
    public class SocketRequestFactory
    {
        public SocketRequestFactory()
        {
        }

        public static ISocketRequest Create(SocketReqMode _mode, string _cmd)
        {
            switch (_mode)
            {
                case SocketReqMode.Default:
                    return new CancelableReq(_cmd);
                case SocketReqMode.Background:
                    return new BackgroundReq(_cmd);
                case SocketReqMode.Important:
                    return new ImportantReq(_cmd);
                case SocketReqMode.OneShot:
                    return new OneShotReq(_cmd);
                default:
                    DebugHelper.LogWarning("尚未處理的SocketReqMode: " + _mode);
                    return new CancelableReq(_cmd);
            }
        }
    }
}
