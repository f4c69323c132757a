/*
 * Executes an install request. It parses the request text into an installer path and an argument
 * string, optionally verifies the installer's signature, then starts the installer and waits for
 * it to finish. The result is a response string: either the exit-code prefix with the code, or an
 * error prefix with a message. Non-fatal exceptions become error responses instead of being
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ClientService.Private
{
	internal static class InstallHandler
	{
		internal static string HandleRequest(string request, bool shouldVerifyFile)
		{
			try
			{
				EventLogWriter.Info("Handling request");

				if (!MessageCodes.IsCodeType(request, MessageCodes.InstallRequest))
				{
					return MessageCodes.ErrorResponse + "Unknown request " + request;
				}

				// Splits at the first semicolon, so the path cannot contain one but the arguments
				// may. "INSTALL: setup.exe;/q;x" gives the path "setup.exe" and the arguments
				// "/q;x". Without a semicolon, IndexOf returns -1 and Substring throws, which
				// becomes an error response.
				var arguments = MessageCodes.ParseData(request, MessageCodes.InstallRequest);
				var endIndexOfInstallPath = arguments.IndexOf(";", StringComparison.Ordinal);
				var setupPath = arguments.Substring(0, endIndexOfInstallPath);
				var installArguments = arguments.Substring(endIndexOfInstallPath + 1);

				if (!shouldVerifyFile)
				{
					return RunProcess(setupPath, installArguments);
				}

				// Keep the installer open for reading only, so it cannot be replaced between verification and start.
				using (File.Open(setupPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					if (!FileSignature.IsValidSignature(setupPath))
					{
						// This prefix differs from a plain error, so the client can tell a
						// rejected signature from other failures.
						return MessageCodes.ErrorSignatureResponse + "Signature failed to be verified " + setupPath;
					}

					return RunProcess(setupPath, installArguments);
				}
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				return MessageCodes.ErrorResponse + "" + e.Message;
			}
		}

		private static string RunProcess(string setupPath, string arguments)
		{
			try
			{
				EventLogWriter.Debug("Install path: " + setupPath);
				EventLogWriter.Debug("Install args: " + arguments);

				using (var process = StartProcess(setupPath, arguments))
				{
					EventLogWriter.Info("ACS-Installer started");

					// Blocks until the installer exits, so the pipe reply is sent only after
					// installation finishes.
					process.WaitForExit();
					var exitCode = process.ExitCode;

					if (exitCode == 0)
					{
						EventLogWriter.Info("ACS-Installer closed successfully");
					}
					else
					{
						EventLogWriter.Warn("ACS-Installer closed with fail code: " + exitCode);
					}

					// Exit code 5 gives "EXITCODE: 5".
					return MessageCodes.ExitCodeResponse + exitCode;
				}
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				return MessageCodes.ErrorResponse + "" + e.Message;
			}
		}

		private static Process StartProcess(string setupPath, string arguments)
		{
			var process = Process.Start(setupPath, arguments);
			// Process.Start can return null when no new process is started. Throwing here turns
			// that case into an error response in RunProcess.
			if (process == null)
			{
				throw new ArgumentException("ACS-Installer failed to start " + setupPath);
			}

			return process;
		}
	}
}
