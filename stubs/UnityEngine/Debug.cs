// Part of the Unity engine stand-in: Debug, the logger and its handler; the default handler writes to standard output.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }

        bool logEnabled { get; set; }

        void Log(LogType logType, object message, Object context);
    }

    class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
        }

        public ILogHandler logHandler { get; set; }

        public bool logEnabled { get; set; }

        public void Log(LogType logType, object message, Object context)
        {
            // Only logEnabled gates output in this stub, unlike Unity's Logger, which also filters
            // by filterLogType before passing a message on.
            if (logEnabled)
                logHandler.LogFormat(logType, context, "{0}", message == null ? "Null" : message.ToString());
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (logEnabled)
                logHandler.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                logHandler.LogException(exception, context);
        }
    }

    /// <summary>One line per message: "Log: msg", "Warning: msg", "Error: msg", "Exception: type: msg (at method)".</summary>
    class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            Console.Out.WriteLine(logType + ": " + string.Format(format, args));
        }

        public void LogException(Exception exception, Object context)
        {
            var site = exception.TargetSite;
            Console.Out.WriteLine("Exception: " + exception.GetType().FullName + ": " + exception.Message
                + (site == null ? "" : " (at " + site.DeclaringType?.FullName + "." + site.Name + ")"));
        }
    }

    public static class Debug
    {
        internal static readonly ILogHandler defaultLogHandler = new ConsoleLogHandler();

        public static ILogger unityLogger { get; } = new Logger(defaultLogHandler);

        /// <summary>
        /// Always true in this stub, unlike Unity, where it is true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message, Object context = null) { unityLogger.Log(LogType.Log, message, context); }

        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message, null); }

        public static void LogError(object message, Object context = null) { unityLogger.Log(LogType.Error, message, context); }

        public static void LogException(Exception exception, Object context = null) { unityLogger.LogException(exception, context); }

        /// <summary>Nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }
}
