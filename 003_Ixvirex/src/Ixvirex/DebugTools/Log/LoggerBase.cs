/*
 * Joins or formats message parts and passes them to DebugHelper at one of three levels. The
 * calling class's tag stays set on LogMonitor for the length of that call. The self-referencing
 * generic parameter makes each subclass's name its tag: Write parses typeof(TUser).Name into
 * DebugUser. A new subclass therefore needs a DebugUser member with exactly the same name.
 */
using System.Text;
using Ixvirex;

/// <summary>
/// Logging by developer tag: LoggerBase&lt;Dean&gt;.Log(...) or Dean.Log(...). The parts of a
/// message are joined, tagged with the user and sent through DebugHelper, so LogMonitor files the
/// entry under that user.
/// </summary>
public class LoggerBase<TUser> where TUser : LoggerBase<TUser>
{
    public static void Log(params object[] _msgs) { Write(LogLevelType.Log, Join(_msgs)); }
    public static void LogFormat(string _format, params object[] _args) { Write(LogLevelType.Log, string.Format(_format, _args)); }
    /// <summary>
    /// Test and TestFormat write at the same Log level as Log and LogFormat.
    /// </summary>
    public static void Test(params object[] _msgs) { Write(LogLevelType.Log, Join(_msgs)); }
    public static void TestFormat(string _format, params object[] _args) { Write(LogLevelType.Log, string.Format(_format, _args)); }
    public static void Warning(params object[] _msgs) { Write(LogLevelType.Warning, Join(_msgs)); }
    public static void WarningFormat(string _format, params object[] _args) { Write(LogLevelType.Warning, string.Format(_format, _args)); }
    public static void Error(params object[] _msgs) { Write(LogLevelType.Error, Join(_msgs)); }
    public static void ErrorFormat(string _format, params object[] _args) { Write(LogLevelType.Error, string.Format(_format, _args)); }

    private enum LogLevelType { Log, Warning, Error }

    /// <summary>
    /// Appends the parts with no separator, so Log("hp ", 5) gives "hp 5". A null part adds
    /// nothing, and a null array gives an empty message.
    /// </summary>
    private static string Join(object[] _msgs)
    {
        StringBuilder sb = new StringBuilder();
        if (_msgs != null)
        {
            foreach (object m in _msgs)
            {
                sb.Append(m);
            }
        }
        return sb.ToString();
    }

    private static void Write(LogLevelType _level, string _msg)
    {
        // Parsed on every call and case-sensitive; a class name with no matching DebugUser member
        // makes Enum.Parse throw before anything is logged.
        DebugUser user = (DebugUser)System.Enum.Parse(typeof(DebugUser), typeof(TUser).Name);
        // Set before DebugHelper is called, so LogMonitor's handler reads this tag if it runs
        // during this call on this thread.
        LogMonitor.CurrentUser = user;
        try
        {
            // For example, Dean.Log("x") produces the text "[Dean] x".
            string text = string.Format("[{0}] {1}", user, _msg);
            switch (_level)
            {
                case LogLevelType.Warning: DebugHelper.LogWarning(text); break;
                case LogLevelType.Error: DebugHelper.LogError(text); break;
                default: DebugHelper.Log(text); break;
            }
        }
        finally
        {
            // Runs even when DebugHelper throws, so later messages on this thread are not filed
            // under this user.
            LogMonitor.CurrentUser = DebugUser.None;
        }
    }
}

// The developer tags.
public sealed class Fred : LoggerBase<Fred> { }
public sealed class Dean : LoggerBase<Dean> { }
public sealed class Willy : LoggerBase<Willy> { }
public sealed class Solrenia : LoggerBase<Solrenia> { }
public sealed class Raldalor : LoggerBase<Raldalor> { }
public sealed class Norvebex : LoggerBase<Norvebex> { }
public sealed class Evbetec : LoggerBase<Evbetec> { }

namespace Ixvirex
{
    /// <summary>Tag of the game-network and game-logic logs.</summary>
    public sealed class LOG : LoggerBase<LOG> { }

    /// <summary>Untagged log of the debug pages.</summary>
    public sealed class Log : LoggerBase<Log> { }
}
