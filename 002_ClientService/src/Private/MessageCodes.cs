/*
 * Prefixes that tag each message on the pipe, with helpers to test for them and strip them.
 */
using System;

namespace ClientService.Private
{
	internal static class MessageCodes
	{
		public const string InstallRequest = "INSTALL: ";
		public const string ExitCodeResponse = "EXITCODE: ";
		public const string ErrorResponse = "ERROR: ";
		public const string ErrorSignatureResponse = "ERROR:  SIGNATURE: ";

		public static bool IsCodeType(string text, string dataType)
		{
			// Case-insensitive prefix test; null or whitespace text never matches.
			return !string.IsNullOrWhiteSpace(text) && text.StartsWith(dataType, StringComparison.OrdinalIgnoreCase);
		}

		public static string ParseData(string text, string dataType)
		{
			// Strips the prefix without checking it; callers test IsCodeType first.
			return text.Substring(dataType.Length);
		}
	}
}
