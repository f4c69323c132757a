/*
 * Queries and controls the product's Windows service. GetServiceStatus reads the service state
 * directly through ServiceController. Start, Stop, Restart and Save each launch the configured
 * console executable with a command-line argument and return at once. ServiceProcess later passes
 * the outcome to the caller's callback on another thread. Save forwards whatever argument string
 * the configuration builds from the server and web service settings.
 */
using System;
using System.ServiceProcess;
using Admin.Data;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;

namespace Admin.Process
{
    [SingleInstance]
    public class ServiceCommands : IServiceCommands
    {
        private static readonly string StartArg = "--start";
        private static readonly string StopArg = "--stop";
        private static readonly string RestartArg = "--restart";

        private IAdminConfiguration adminConfiguration;

        public ServiceCommands(IAdminConfiguration adminConfiguration)
        {
            this.adminConfiguration = adminConfiguration;
        }

        public ServiceControllerStatus GetServiceStatus()
        {
            // The service name comes from the settings service's product display name, not from an
            // injected dependency.
            var settingsService = SettingsService.Get<IProductInformation>();
            var serviceName = settingsService.ProductDisplayName;

            var services = ServiceController.GetServices();
            foreach (var service in services)
            {
                // Exact, case-sensitive match; the first service whose name matches decides the
                // result.
                if (service.ServiceName == serviceName)
                {
                    return service.Status;
                }
            }

            // A missing service is reported as Stopped, so callers cannot tell "not installed"
            // from "stopped".
            Log.Warn("Could not get service status. Returns status Stopped.");
            return ServiceControllerStatus.Stopped;
        }

        public void Start(EventHandler<ServiceProcessEventArgs> callback)
        {
            ServiceProcess.Start(adminConfiguration.ConsoleConfiguration.ConsoleName, StartArg, callback);
        }

        public void Stop(EventHandler<ServiceProcessEventArgs> callback)
        {
            ServiceProcess.Start(adminConfiguration.ConsoleConfiguration.ConsoleName, StopArg, callback);
        }

        public void Restart(EventHandler<ServiceProcessEventArgs> callback)
        {
            ServiceProcess.Start(adminConfiguration.ConsoleConfiguration.ConsoleName, RestartArg, callback);
        }

        public void Save(ServerSettings serverSettings, WebServiceSettings webServiceSettings, EventHandler<ServiceProcessEventArgs> callback)
        {
            // The full argument string is logged at debug level before the console runs.
            var args = adminConfiguration.ConsoleConfiguration.BuildConsoleParameters(serverSettings, webServiceSettings);

            Log.Debug("Console arguments: " + args);

            ServiceProcess.Start(adminConfiguration.ConsoleConfiguration.ConsoleName, args, callback);
        }
    }
}
