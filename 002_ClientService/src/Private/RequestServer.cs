/*
 * Serves install requests one at a time until cancelled. It always verifies signatures, maps a
 * null request to an empty response and logs error responses as warnings.
 */
using System.Threading;

namespace ClientService.Private
{
	internal static class RequestServer
	{
		public static void RunRequestServer(CancellationToken ct)
		{
			EventLogWriter.Debug("Request Server: Starting");

			while (!ct.IsCancellationRequested)
			{
				EventLogWriter.Info("Awaiting request");
				var response = Communication.HandleRequest(request => request != null ? InstallHandler.HandleRequest(request, true) : string.Empty, ct);

				if (MessageCodes.IsCodeType(response, MessageCodes.ErrorResponse))
				{
					EventLogWriter.Warn(response);
				}
			}

			EventLogWriter.Debug("Request Server: Stopped");
		}
	}
}
