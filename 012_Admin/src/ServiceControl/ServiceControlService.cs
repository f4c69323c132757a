/*
 * Queries, stops and starts the Windows service for this product through ServiceController. Each
 * member first looks for the service by comparing every installed service's ServiceName with the
 * product display name, and reports false when none matches. The stop and start operations run
 * their blocking waits inside Task.Run so callers can await them. A wait timeout becomes a false
 * result rather than an exception.
 */
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;

using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace Admin.ServiceControl
{
    public class ServiceControlService : IServiceControlService
    {
        private readonly IProductInformation productInformation;

        public ServiceControlService(IProductInformation productInformation)
        {
            this.productInformation = productInformation;
        }

        /// <summary>
        /// A service that is still starting counts as running, so a start in progress reads as
        /// true.
        /// </summary>
        public bool IsServiceRunning
        {
            get
            {
                ServiceController service = GetService(productInformation.ProductDisplayName);
                if (service == null)
                {
                    Log.Warn("Can't find the service");
                    return false;
                }

                return service.Status == ServiceControllerStatus.Running ||
                    service.Status == ServiceControllerStatus.StartPending;
            }
        }

        /// <summary>
        /// Returns true only once the service reaches Stopped within the timeout. A service that is
        /// still starting is first waited on until Running before Stop is sent. The same timeout
        /// then applies again to the stop wait, so a 30-second timeout can block for up to 60
        /// seconds.
        /// </summary>
        public async Task<bool> StopServiceAsync(TimeSpan timeout)
        {
            ServiceController service = GetService(productInformation.ProductDisplayName);
            if (service == null)
            {
                // Service is not installed.
                Log.Warn("Can't find the service");
                return false;
            }

            // Only the service TimeoutException is caught; any other exception from Start, Stop or
            // the waits surfaces through the awaited task.
            return await Task.Run(() =>
            {
                if (service.Status == ServiceControllerStatus.StartPending)
                {
                    try
                    {
                        Log.Info("Waiting for the service to start.");
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        Log.Info("The service reporting running state.");
                    }
                    catch (System.ServiceProcess.TimeoutException)
                    {
                        // Give up waiting for the service to start.
                        return false;
                    }
                }

                // Stop is sent only when no stop is done or under way; a service that is already
                // stopping or stopped goes straight to the wait.
                if (service.Status != ServiceControllerStatus.Stopped &&
                    service.Status != ServiceControllerStatus.StopPending)
                {
                    Log.Info("Stopping the service.");
                    service.Stop();
                }

                try
                {
                    Log.Info("Waiting for the service to stop.");
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    Log.Info("The service reporting stopped state.");
                    return true;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    // Give up waiting for the service to stop.
                }

                return false;
            });
        }

        public async Task<bool> StartServiceAsync(TimeSpan timeout)
        {
            ServiceController service = GetService(productInformation.ProductDisplayName);
            if (service == null)
            {
                // Service is not installed.
                Log.Warn("Can't find the service");
                return false;
            }

            return await Task.Run(() =>
            {
                Log.Info("Starting the service.");
                // Start is sent without checking the current status first.
                service.Start();

                try
                {
                    Log.Info("Waiting for the service start.");
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    Log.Info("The service reporting running state.");
                    return true;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    // Give up waiting for the service to start.
                }

                return false;
            });
        }

        private static ServiceController GetService(string serviceName)
        {
            Log.Debug("Getting the service");

            // The match uses exact, case-sensitive equality on ServiceName, and FirstOrDefault
            // yields null when no installed service matches.
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName);
        }
    }
}
