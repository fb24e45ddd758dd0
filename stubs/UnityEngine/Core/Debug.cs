// Stand-in for UnityEngine (Unity engine): Debug. Holds only what src/ calls.
// Messages print to the console (Log to standard output, the others to standard error) and,
// on the main thread, raise Application.logMessageReceived with their LogType, as in Unity.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        private sealed class StandInLogger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly StandInLogger s_Logger = new StandInLogger();

        public static ILogger unityLogger
        {
            get { return s_Logger; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, ToText(message), null);
        }

        /// <summary>
        /// The context argument is ignored in this stub, unlike Unity, where it links the console
        /// message to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, ToText(message), null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, ToText(message), null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, ToText(message), null);
        }

        public static void LogException(Exception exception)
        {
            WriteException(exception);
        }

        public static void LogException(Exception exception, Object context)
        {
            WriteException(exception);
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void WriteException(Exception exception)
        {
            if (exception == null)
            {
                Write(LogType.Exception, "NullReferenceException: Object reference not set to an instance of an object", null);
                return;
            }
            string condition = exception.GetType().Name + ": " + exception.Message;
            Write(LogType.Exception, condition, exception.ToString(), exception.StackTrace ?? "");
        }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            Write(type, condition, null, stackTrace);
        }

        private static void Write(LogType type, string condition, string printed, string stackTrace)
        {
            if (!s_Logger.logEnabled)
            {
                return;
            }
            string text = printed ?? condition;
            try
            {
                if (type == LogType.Log)
                {
                    Console.Out.WriteLine(text);
                }
                else
                {
                    Console.Error.WriteLine(Prefix(type) + text);
                }
            }
            catch (Exception)
            {
                // The console may be gone at exit; logging must never throw.
            }
            if (stackTrace == null)
            {
                // Skip this class's own frames; file and line only for warnings and errors.
                stackTrace = new StackTrace(3, type != LogType.Log).ToString();
            }
            Application.RaiseLogMessage(condition, stackTrace, type);
        }

        private static string Prefix(LogType type)
        {
            switch (type)
            {
                case LogType.Warning: return "Warning: ";
                case LogType.Error: return "Error: ";
                case LogType.Assert: return "Assert: ";
                default: return "";
            }
        }
    }
}
