using UnityEngine;

/// <summary>
/// Severity of a LogManager message.
/// </summary>
public enum LogType
{
    Normal,
    Error,
    Fatal,
}

/// <summary>
/// The game's log: Normal goes to Debug.Log, Error and Fatal to Debug.LogError, each line tagged
/// with its type, e.g. "[Fatal] ...".
/// </summary>
public static class LogManager
{
    public static void Log(string msg, LogType type = LogType.Normal)
    {
        string text = "[" + type + "] " + msg;
        if (type == LogType.Normal)
        {
            Debug.Log(text);
        }
        else
        {
            Debug.LogError(text);
        }
    }
}
