// Stand-in for the maker's Axis.Core library: Log, written from its callers, handing on to log4net.
using System;
using System.Globalization;
using log4net;

namespace Axis.Core.Logging
{
    public static class Log
    {
        private static readonly log4net.ILog Logger = LogManager.GetLogger("Axis");

        /// <summary>A logger for the calling class.</summary>
        public static Axis.Core.Logging.ILog Create() => new Log4NetLog(LogManager.GetLogger(new System.Diagnostics.StackFrame(1).GetMethod()?.DeclaringType ?? typeof(Log)));

        public static void Debug(string message) => Logger.Debug(message);
        public static void Debug(string format, params object[] args) => Logger.Debug(Format(format, args));
        public static void Debug(Exception exception) => Logger.Debug(exception);

        public static void Info(string message) => Logger.Info(message);
        public static void Info(string format, params object[] args) => Logger.Info(Format(format, args));
        public static void Info(string message, string memberName, string sourceFilePath, int sourceLineNumber) => Logger.Info(At(message, memberName, sourceFilePath, sourceLineNumber));

        public static void Warn(string message) => Logger.Warn(message);
        public static void Warn(string format, params object[] args) => Logger.Warn(Format(format, args));
        public static void Warn(Exception exception) => Logger.Warn(exception);
        public static void Warn(string message, string memberName, string sourceFilePath, int sourceLineNumber) => Logger.Warn(At(message, memberName, sourceFilePath, sourceLineNumber));

        public static void Error(string message) => Logger.Error(message);
        public static void Error(string format, params object[] args) => Logger.Error(Format(format, args));
        public static void Error(Exception exception) => Logger.Error(exception);
        public static void Error(string message, string memberName, string sourceFilePath, int sourceLineNumber) => Logger.Error(At(message, memberName, sourceFilePath, sourceLineNumber));

        public static void Fatal(string message) => Logger.Fatal(message);
        public static void Fatal(string format, params object[] args) => Logger.Fatal(Format(format, args));
        public static void Fatal(Exception exception) => Logger.Fatal(exception);

        private static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        private static string At(string message, string memberName, string sourceFilePath, int sourceLineNumber) =>
            $"{System.IO.Path.GetFileName(sourceFilePath)}:{sourceLineNumber} {memberName}: {message}";
    }
}
