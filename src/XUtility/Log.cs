using UnityEngine;

namespace XUtility
{
    /// <summary>
    /// The game's log, written to the engine's console.
    /// </summary>
    public static class GlobalLog
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }

    /// <summary>
    /// A log that names the class it writes for.
    /// </summary>
    public class LogWraper
    {
        private readonly string owner;

        private LogWraper(string owner)
        {
            this.owner = owner;
        }

        public static LogWraper GetLog<T>()
        {
            return new LogWraper(typeof(T).Name);
        }

        public void LogError(string message)
        {
            GlobalLog.LogError(owner + ": " + message);
        }
    }
}
