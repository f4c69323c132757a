/*
 * Exchanges one request line and one response line over a local named pipe, UTF-8 encoded.
 * SendRequest is the client side and blocks until the reply line arrives. HandleRequest serves a
 * single exchange on a fresh pipe instance: it passes the received line to a callback and writes
 * the callback's result back, so callers loop over it to serve further clients.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace ClientService.Private
{
	internal static class Communication
	{
		private const string PipeName = "4ad46fc4-df19-4e80-af7e-0ceb6f346dfd";

		public static string SendRequest(string request)
		{
			string response = null;

			using (var namedPipeClientStream = new NamedPipeClientStream(serverName: ".", PipeName, PipeDirection.InOut,
				PipeOptions.None, TokenImpersonationLevel.None))
			{
				// Waits up to 5000 ms for the server; otherwise a TimeoutException reaches the
				// caller.
				namedPipeClientStream.Connect(5000);
				EventLogWriter.Debug("Connection Established");

				var streamWriter = new StreamWriter(namedPipeClientStream, Encoding.UTF8);
				var streamReader = new StreamReader(namedPipeClientStream, Encoding.UTF8);

				streamWriter.WriteLine(request);
				streamWriter.Flush();

				response = streamReader.ReadLine();
			}

			return response;
		}

		public static string HandleRequest(Func<string, string> requestHandler, CancellationToken ct)
		{
			try
			{
				using (var namedPipeServerStream = CreatePipeServer())
				{
					namedPipeServerStream.WaitForConnectionAsync(ct).Wait(ct);
					var streamReader = new StreamReader(namedPipeServerStream, Encoding.UTF8);
					var streamWriter = new StreamWriter(namedPipeServerStream, Encoding.UTF8);

					// Null if the client disconnects without sending a line; the handler receives
					// that null.
					var request = streamReader.ReadLine();
					var response = requestHandler(request);

					streamWriter.WriteLine(response);
					streamWriter.Flush();
					return response;
				}
			}
			catch (OperationCanceledException)
			{
				// Cancellation also ends in a call to the handler with null, then an empty
				// response is returned.
				requestHandler(null);
				return "";
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				EventLogWriter.Error("Failed to read requests, " + e.Message);
				throw;
			}
		}

		private static NamedPipeServerStream CreatePipeServer()
		{
			var pipeSecurity = new PipeSecurity();
			pipeSecurity.AddAccessRule(new PipeAccessRule(
				identity: new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, domainSid: null),
				rights: PipeAccessRights.ReadWrite,
				type: AccessControlType.Allow));
			// The deny entry for the network SID blocks remote logons, even though those users are
			// also authenticated.
			pipeSecurity.AddAccessRule(new PipeAccessRule(
				identity: new SecurityIdentifier(WellKnownSidType.NetworkSid, domainSid: null),
				rights: PipeAccessRights.ReadWrite,
				type: AccessControlType.Deny));

			// Only one instance may exist, so the next one can be created only after this one is
			// disposed.
			return new NamedPipeServerStream(
				PipeName,
				PipeDirection.InOut,
				maxNumberOfServerInstances: 1,
				PipeTransmissionMode.Byte,
				PipeOptions.None,
				inBufferSize: 1024,
				outBufferSize: 1024,
				pipeSecurity);
		}
	}
}
