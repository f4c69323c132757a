/*
 * Hosts the request server as a Windows service. OnStart runs the server loop on a pool thread
 * with a fresh cancellation source, and OnStop and OnShutdown cancel and dispose that source. A
 * fault in the loop, or any unhandled exception, exits the process with code 1.
 */
using JetBrains.Annotations;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace ClientService
{
	using ClientService.Private;

	internal class Service : ServiceBase
	{
		/// <summary>
		/// Also used as the event log source and by the client to look up the service status.
		/// </summary>
		public const string NameOfService = "AcsClientService";

		[CanBeNull]
		private CancellationTokenSource cts;
		private IContainer components;

		public Service()
		{
			InitializeComponent();
			// Set after InitializeComponent, which assigns a placeholder name.
			this.ServiceName = NameOfService;
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				EventLogWriter.Debug("Service: Starting command");
				AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;

				cts = new CancellationTokenSource();

				Task.Run(() => RequestServer.RunRequestServer(cts.Token))
					.ContinueWith(e => TerminateWithError(), TaskContinuationOptions.OnlyOnFaulted);
			}
			catch (Exception e) when (e.IsNotFatal())
			{
				EventLogWriter.Error("Exception: " + e);
				throw;
			}
		}

		protected override void OnStop()
		{
			EventLogWriter.Debug("Service: Stopping, stop command");
			this.cts?.Cancel();
			this.cts?.Dispose();
			this.cts = null;
		}

		protected override void OnShutdown()
		{
			EventLogWriter.Debug("Service: Stopping, system shutting down");
			this.cts?.Cancel();
			this.cts?.Dispose();
			this.cts = null;
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			EventLogWriter.Error("Service reported an Unhandled Exception: " + e);
			TerminateWithError();
		}

		private void TerminateWithError()
		{
			this.ExitCode = 1;
			Environment.Exit(exitCode: 1);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			this.cts?.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.CanShutdown = true;
			this.ServiceName = "Not set";
		}
	}
}
