// Stand-in for UnityEngine.Debug (Unity engine): writes what the project logs to the console
// (stdout, each message after its level: "[Log] ", "[Warning] ", "[Error] ", "[Exception] ") and
// hands it to Application.logMessageReceived, as the engine does, for the start and the tests.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().FullName + ": " + exception.Message;
            Console.Out.WriteLine("[Exception] " + exception);
            Application.RaiseLogMessage(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(LogType a_type, object a_message)
        {
            string condition = a_message == null ? "Null" : a_message.ToString();
            Console.Out.WriteLine("[" + a_type + "] " + condition);
            // Only errors get a stack trace here; Unity by default attaches one to logs and
            // warnings as well.
            string stackTrace = a_type == LogType.Error ? new StackTrace(2, true).ToString() : "";
            Application.RaiseLogMessage(condition, stackTrace, a_type);
        }
    }
}
