/*
 * Runs an installer through the service when possible and in-process otherwise. Run builds an
 * install request, logs the signature check and the service status, and then sends the request
 * over the pipe. Any send failure, including a signature rejection by the service, makes Run
 * handle the request locally without verification. A response with the exit-code prefix yields its
 * number; any other response is thrown as FormatException.
 */
using Axis.Core;
using Axis.Core.Logging;
using ClientService.Private;
using System;
using System.Globalization;
using System.ServiceProcess;

namespace ClientService.Public
{
	internal class ClientInstaller : IClientInstaller
	{
		public int Run(string filePath, string arguments)
		{
			var request = MessageCodes.InstallRequest + filePath + ";" + arguments;
			FileSignature.IsValidSignature(filePath);
			CheckServiceStatus();

			string response;

			try
			{
				response = SendRequest(request);
			}
			catch (SendRequestException)
			{
				Log.Info("Handling request within client process, UAC Elevation may be requested");
				response = InstallHandler.HandleRequest(request, false);
			}

			Log.Debug("Response: '" + response + "'");

			if (MessageCodes.IsCodeType(response, MessageCodes.ExitCodeResponse))
			{
				var data = MessageCodes.ParseData(response, MessageCodes.ExitCodeResponse);
				// "EXITCODE: 5" gives 5; invariant culture makes number parsing independent of the
				// machine's locale.
				return int.Parse(data, CultureInfo.InvariantCulture);
			}

			throw new FormatException(response);
		}

		private static string SendRequest(string request)
		{
			Log.Debug("Sending request to service");

			try
			{
				var response = Communication.SendRequest(request);

				// A signature rejection becomes the same exception as a connection failure, so Run
				// falls back to local handling.
				if (MessageCodes.IsCodeType(response, MessageCodes.ErrorSignatureResponse))
				{
					throw new SendRequestException(message: response);
				}

				return response;
			}
			catch (System.TimeoutException e)
			{
				Log.Warn("Could not contact the client service");
				throw new SendRequestException(e.Message);
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				Log.Warn("Failed to send requests to service, " + e.Message);
				throw new SendRequestException(e.Message);
			}
		}

		private static void CheckServiceStatus()
		{
			try
			{
				using (var controller = new ServiceController(Service.NameOfService))
				{
					Log.Info($"Client Service status: {controller.Status}");
				}
			}
			catch (ArgumentException)
			{
				Log.Info("Client Service status: Service not found");
			}
		}

		/// <summary>
		/// Private type, so only failures raised in this class trigger the fallback in Run.
		/// </summary>
		private class SendRequestException : ApplicationException
		{
			public SendRequestException(string message)
				: base(message)
			{
			}
		}
	}
}
