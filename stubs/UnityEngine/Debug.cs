// Stand-in for Unity's UnityEngine.Debug: every line goes to Engine.OnLog (nothing is printed by default).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Emit(Text(message));
        public static void LogWarning(object message) => Engine.Emit("Warning: " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Emit("Error: " + Text(message));
        public static void LogException(Exception exception) => Engine.Emit("Exception: " + exception);

        private static string Text(object message) => message?.ToString() ?? "Null";
    }
}
