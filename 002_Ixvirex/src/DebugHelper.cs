/*
 * Filters Unity console output by a severity threshold kept in PlayerPrefs under "LOG_LEVEL". Init
 * seeds that key with ErrorOnly on first run and then loads it. The public SetLevel stores an int
 * there and reads it back into the static Level, which each Log method checks before passing the
 * call to UnityEngine.Debug. The methods are marked Conditional, which C# evaluates at each call
 * site, so calls in other files are compiled only where ENABLE_DEBUG_LOG is also defined.
 */
#define ENABLE_DEBUG_LOG

using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class DebugHelper
{
    public enum LogLevel
    {
        None,
        ErrorOnly,
        ErrorWarning,
        All,
    }

    /// <summary>
    /// Defaults to All, so everything prints until Init or SetLevel replaces it with the stored
    /// value.
    /// </summary>
    public static LogLevel Level = LogLevel.All;

    public static void Init()
    {
        if (!PlayerPrefs.HasKey("LOG_LEVEL"))
        {
            PlayerPrefs.SetInt("LOG_LEVEL", (int)LogLevel.ErrorOnly);
        }
        SetLevel(PlayerPrefs.GetInt("LOG_LEVEL"));
        // Calls UnityEngine.Debug directly, so the chosen level is printed even when it is None.
        Debug.LogFormat("level {0}", Level);
    }

    /// <summary>
    /// The int is cast without a range check; a value outside 0 to 3 matches no case in any switch
    /// below, so it silences logging just like None.
    /// </summary>
    public static void SetLevel(int _lv)
    {
        PlayerPrefs.SetInt("LOG_LEVEL", _lv);
        SetLevel((LogLevel)PlayerPrefs.GetInt("LOG_LEVEL"));
    }

    private static void SetLevel(LogLevel _lv)
    {
        Level = _lv;
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void Log(object message)
    {
        switch (Level)
        {
            case LogLevel.All:
                Debug.Log(message);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogFormat(string format, params object[] args)
    {
        switch (Level)
        {
            case LogLevel.All:
                Debug.LogFormat(format, args);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogWarning(object message)
    {
        switch (Level)
        {
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogWarning(message);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogWarningFormat(string format, params object[] args)
    {
        switch (Level)
        {
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogWarningFormat(format, args);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogError(object message)
    {
        // Errors pass at every level except None.
        switch (Level)
        {
            case LogLevel.ErrorOnly:
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogError(message);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogErrorFormat(string format, params object[] args)
    {
        switch (Level)
        {
            case LogLevel.ErrorOnly:
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogErrorFormat(format, args);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogException(System.Exception e)
    {
        switch (Level)
        {
            case LogLevel.ErrorOnly:
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogException(e);
                break;
        }
    }

    [Conditional("ENABLE_DEBUG_LOG")]
    public static void LogException(System.Exception e, UnityEngine.Object context)
    {
        switch (Level)
        {
            case LogLevel.ErrorOnly:
            case LogLevel.ErrorWarning:
            case LogLevel.All:
                Debug.LogException(e, context);
                break;
        }
    }
}
