/*
 * Starts the request server. In an interactive session it runs on a background task until a key is
 * pressed, then it is cancelled and awaited; otherwise the process runs as a Windows service.
 */
using Axis.Core.Threading;
using System;
using System.ServiceProcess;
using System.Threading;

namespace ClientService
{
	using ClientService.Private;

	internal static class Program
	{
		private static void Main()
		{
			if (Environment.UserInteractive)
			{
				using (var cts = new CancellationTokenSource())
				{
					var requestServerTask = LongRunningTask.Run(() => RequestServer.RunRequestServer(cts.Token));
					Console.WriteLine("Press key to stop service");
					Console.ReadKey();
					cts.Cancel();
					requestServerTask.Wait();
				}
			}
			else
			{
				var service = new Service();
				ServiceBase.Run(service);
			}
		}
	}
}
