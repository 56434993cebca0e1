/*
 * Wraps UnityEngine.Debug in a global-namespace static class also named Debug, so code in the
 * global namespace that writes Debug.Log resolves here rather than to Unity's class. Methods
 * marked Conditional have their calls removed at compile time unless the matching symbol is
 * defined.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public static class Debug 
{
    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }

    /// <summary>
    /// Calls vanish unless VERBOSE_EXTRA is defined where they are made, and their argument
    /// expressions are then not evaluated either.
    /// </summary>
    [Conditional("VERBOSE_EXTRA")]
    public static void LogInfo(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.Log(message, obj);
    }

    public static void Log(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.Log(message,obj);
    }

    public static void LogWarning(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.LogWarning(message, obj);
    }

    [Conditional("VERBOSE")]
    public static void LogWebGL(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.Log(message, obj);
    }

    /// <summary>
    /// Flow messages are logged at warning level, not info level.
    /// </summary>
    [Conditional("FLOW_DEBUG")]
    public static void LogFlow(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.LogWarning(message, obj);
    }

    public static void LogError(string message, UnityEngine.Object obj = null)
    {
        UnityEngine.Debug.LogError(message, obj);
    }

    /// <summary>
    /// Logs only the exception's Message, at error level.
    /// </summary>
    public static void LogException(Exception e)
    {
        UnityEngine.Debug.LogError(e.Message);
    }

    public static void LogException(Exception e,UnityEngine.Object context)
    {
        UnityEngine.Debug.LogError(e.Message,context);
    }

    public static void Assert(bool bAsset, UnityEngine.Object context)
    {

    }

    public static void Assert(bool bAsset, string context)
    {

    }

    public static void Assert(bool bAsset)
    {

    }

}
