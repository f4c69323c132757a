/*
 * Windows service that passes Service Control Manager lifecycle events on to an IServerController.
 * On start it asks for extra time, sets the working directory to the executable's folder and
 * starts the server. Stop and shutdown both call StopServer(false), and resume power events call
 * Resume. Failures in start, stop and shutdown are logged and then rethrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;
using CA.Core.Telemetring;
using Server.Common;

namespace AcmService
{
    public partial class Service : ServiceBase
    {
        /// <summary>
        /// Converted to milliseconds for RequestAdditionalTime: 2 minutes gives 120,000 ms.
        /// </summary>
        public static readonly int MaxServerStartupTimeInMinutes = 2;
        private readonly IServerController serverController;

        public Service(IServerController serverController)
        {
            this.serverController = serverController;
            InitializeComponent();
            // Replaces the placeholder name set by InitializeComponent; IProductInformation must
            // already be registered in SettingsService or this lookup cannot supply a name.
            ServiceName = SettingsService.Get<IProductInformation>().ProductDisplayName;
        }

        /// <summary>
        /// On start method
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log.Info("ADM Service is starting");
            try
            {
                // Asks the Service Control Manager to wait this long before it treats the start as
                // hung.
                RequestAdditionalTime((int)TimeSpan.FromMinutes(MaxServerStartupTimeInMinutes).TotalMilliseconds);
                var assemblyLocation = Assembly.GetExecutingAssembly().Location;
                Asserter.Requires(assemblyLocation != null);
                var currentAssembly = new FileInfo(assemblyLocation);
                Asserter.Requires(currentAssembly.Directory != null);
                // Windows services normally start with the system directory as working directory,
                // so relative paths used later would otherwise resolve there instead of the
                // install folder.
                Environment.CurrentDirectory = currentAssembly.Directory.FullName;
                serverController.StartInWindowsServiceMode();
            }
            catch (ReflectionTypeLoadException exception)
            {
                Log.Fatal(exception);
                foreach (var ex in exception.LoaderExceptions)
                {
                    Log.Error(ex);
                }
                // Rethrowing lets ServiceBase report the start as failed instead of leaving a
                // half-started service running.
                throw;
            }
            catch (Exception exception)
            {
                Log.Fatal(exception);
                Log.Error(exception.StackTrace);
                Telemetry.FatalException(TelemetryCategory.ServerLifetime, exception);
                throw;
            }
        }

        /// <summary>
        /// On stop method
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                Log.Info("ADM Service is stopping");
                serverController.StopServer(false);
                Log.Info("ADM Service after StopServer");
            }
            catch (Exception exception)
            {
                Log.Fatal(exception);
                Log.Error(exception.StackTrace);
                Telemetry.FatalException(TelemetryCategory.ServerLifetime, exception);
                throw;
            }
        }

        /// <summary>
        /// Overridden OnShutdown implementation
        /// </summary>
        protected override void OnShutdown()
        {
            try
            {
                Log.Info("ADM Service is shutting down");
                // OnShutdown is only called because the designer sets CanShutdown; it stops the
                // server the same way OnStop does.
                serverController.StopServer(false);
            }
            catch (Exception exception)
            {
                Log.Fatal(exception);
                Log.Error(exception.StackTrace);
                Telemetry.FatalException(TelemetryCategory.ServerLifetime, exception);
                throw;
            }
        }

        /// <summary>
        /// Overridden OnPowerEvent implementation
        /// </summary>
        /// <param name="powerStatus">Power status object</param>
        /// <returns><para>true - power event was handled</para><para>false - power event wasn't handled and it will be resent to next service instance</para></returns>
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            Log.Info("Service power status is: {0}", powerStatus);
            // Power events reach this method only because the designer sets CanHandlePowerEvent.
            // Suspend and QuerySuspend return false, and every other value, including ones not
            // listed, returns true.
            switch (powerStatus)
            {
                case PowerBroadcastStatus.ResumeAutomatic:
                case PowerBroadcastStatus.ResumeCritical:
                case PowerBroadcastStatus.ResumeSuspend:
                    serverController.Resume();
                    break;
                case PowerBroadcastStatus.Suspend:
                case PowerBroadcastStatus.QuerySuspend:
                    return false;
                case PowerBroadcastStatus.QuerySuspendFailed:
                case PowerBroadcastStatus.BatteryLow:
                case PowerBroadcastStatus.PowerStatusChange:
                case PowerBroadcastStatus.OemEvent:
                    break;
            }
            return true; ;
        }
    }
}
