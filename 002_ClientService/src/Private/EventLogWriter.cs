/*
 * Routes log messages by process mode. In an interactive (console) session they go to the shared
 * logging library, and when running as a service they go to the Windows event log under the
 * service name. Caller name, file and line are captured by compiler attributes and forwarded only
 * to the logging library.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ClientService.Private
{
	internal static class EventLogWriter
	{
		public static void Info(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			if (System.Environment.UserInteractive)
			{
				Axis.Core.Logging.Log.Info(text, memberName: memberName, sourceFilePath: sourceFilePath, sourceLineNumber: sourceLineNumber);
			}
			else
			{
				WriteSystemEntry(text, EventLogEntryType.Information);
			}
		}

		/// <summary>
		/// Debug messages are dropped entirely when not interactive, and are written at Info level
		/// when interactive.
		/// </summary>
		public static void Debug(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			if (System.Environment.UserInteractive)
			{
				Axis.Core.Logging.Log.Info(text, memberName: memberName, sourceFilePath: sourceFilePath, sourceLineNumber: sourceLineNumber);
			}
		}

		public static void Warn(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			if (System.Environment.UserInteractive)
			{
				Axis.Core.Logging.Log.Warn(text, memberName: memberName, sourceFilePath: sourceFilePath, sourceLineNumber: sourceLineNumber);
			}
			else
			{
				WriteSystemEntry(text, EventLogEntryType.Warning);
			}
		}

		public static void Error(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
		{
			if (System.Environment.UserInteractive)
			{
				Axis.Core.Logging.Log.Error(text, memberName: memberName, sourceFilePath: sourceFilePath, sourceLineNumber: sourceLineNumber);
			}
			else
			{
				WriteSystemEntry(text, EventLogEntryType.Error);
			}
		}

		private static void WriteSystemEntry(string text, EventLogEntryType eventType)
		{
			// Writing is skipped unless an event source named after the service is registered. The
			// interactive check keeps this method from writing in console mode even if it is
			// called directly.
			if (!EventLog.SourceExists(Service.NameOfService) || System.Environment.UserInteractive)
			{
				return;
			}

			EventLog.WriteEntry(Service.NameOfService, text, eventType);
		}
	}
}
