namespace Ixvirex
{
    /// <summary>Lets a reply's error code show itself: data.err.ShowError().</summary>
    internal static class ErrorHandlerExt
    {
        public static ErrorHandler.Handler ShowError(this string _errorCode, params object[] _args)
        {
            return ErrorHandler.ShowError(_errorCode, _args);
        }
    }
}
