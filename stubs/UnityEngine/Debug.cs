// Stand-in for UnityEngine.Debug: log lines go to the console, as the host shows them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints each message to the console, tagged with its kind; unlike Unity, ignores the context
    /// argument.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) { Write("Log", message); }

        public static void LogWarning(object message) { Write("Warning", message); }

        public static void LogWarning(object message, Object context) { Write("Warning", message); }

        public static void LogError(object message) { Write("Error", message); }

        internal static void LogException(Exception e)
        {
            Engine.Exceptions.Add(e);
            Write("Exception", e);
        }

        private static void Write(string kind, object message) { Console.WriteLine("[" + kind + "] " + message); }
    }
}
