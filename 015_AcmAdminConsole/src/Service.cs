/*
 * Controls two Windows services. The main service is found among installed services by the
 * registered product display name, and the Device Manager service is looked up by a fixed name.
 * Start brings up the Device Manager service before the main one, Stop takes them down in reverse
 * order, and Restart is Stop then Start. Each returns false at the first failure and logs the
 * reason rather than throwing the handled exceptions. A missing Device Manager service is only a
 * warning, while a missing main service is a failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using Axis.Core.Logging;
using CA.Core;
using CA.Core.ApplicationSettings;
using CA.Core.ServerProcess;

namespace AcmAdminConsole
{
    public static class Service
    {
        /// <summary>
        /// Both limits are two minutes. StartTimeout bounds the wait for the Device Manager service
        /// to reach Running, and StopTimeout bounds the wait for a service that is already
        /// stopping.
        /// </summary>
        private static readonly TimeSpan StartTimeout = TimeSpan.FromMinutes(2.0);
        private static readonly TimeSpan StopTimeout = TimeSpan.FromMinutes(2.0);
        private const string DeviceManagerServiceName = "AXIS Device Manager Pro Service";

        /// <summary>
        /// Looked up afresh on each access by scanning every installed service. It is null when no
        /// service name equals the product display name exactly, since the string comparison is
        /// case-sensitive.
        /// </summary>
        public static ServiceController AcmService
        {
            get
            {
                var productName = SettingsService.Get<IProductInformation>().ProductDisplayName;
                IEnumerable<ServiceController> services = ServiceController.GetServices();
                return services.FirstOrDefault(s => s.ServiceName == productName);
            }
        }

        public static ServiceController DeviceManagerService { get { return ServiceHelper.GetService(DeviceManagerServiceName); } }

        public static bool Start()
        {
            if (!StartDeviceManagerServer())
            {
                return false;
            }

            return StartAcmService();
        }

        public static bool Stop()
        {
            if (!StopAcmService())
            {
                return false;
            }

            return StopDeviceManagerServer();
        }

        public static bool Restart()
        {
            if (!Stop())
            {
                return false;
            }

            return Start();
        }

        /// <summary>
        /// Issues a start only if the service is neither running nor starting, but waits for
        /// Running in both cases. If StartTimeout passes first, the wait throws TimeoutException,
        /// which becomes false.
        /// </summary>
        private static bool StartDeviceManagerServer()
        {
            var service = DeviceManagerService;
            if (service == null)
            {
                Log.Warn("The Device Manager Server service could not be found.");
                // A missing service is tolerated, so Start can still go on to the main service on
                // a system without the Device Manager service.
                return true;
            }

            try
            {
                if (service.Status != ServiceControllerStatus.Running &&
                    service.Status != ServiceControllerStatus.StartPending)
                {
                    Log.Info("Starting the Device Manager Server service.");
                    service.Start();
                }
                service.WaitForStatus(ServiceControllerStatus.Running, StartTimeout);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                Log.Warn("Error when starting the Device Manager Server service. {0}", ex);
                return false;
            }
            catch (Win32Exception ex)
            {
                Log.Warn("Error when starting the Device Manager Server service. {0}", ex);
                return false;
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Log.Warn("The Device Manager Server service did not reach the running state. {0}", ex);
                return false;
            }
        }

        private static bool StartAcmService()
        {
            try
            {
                var service = AcmService;
                if (service == null)
                {
                    Log.Warn("The main service could not be found.");
                    return false;
                }
                // Unlike the Device Manager path, this does not wait for Running, so true means
                // the start request was accepted, not that the service is up. Start throws
                // InvalidOperationException when the service cannot be started, and that is logged
                // and returned as false.
                service.Start();
                return true;
            }
            catch (InvalidOperationException ex)
            {
                Log.Warn("Error when starting service. {0}", ex);
                return false;
            }
            catch (Win32Exception ex)
            {
                Log.Warn("Error when starting service. {0}", ex);
                return false;
            }
        }

        private static bool StopAcmService()
        {
            var service = AcmService;
            if (service == null)
            {
                Log.Warn("The main service could not be found.");
                return false;
            }
            return StopServiceIfRunning(service);
        }

        private static bool StopDeviceManagerServer()
        {
            var service = DeviceManagerService;
            if (service == null)
            {
                Log.Warn("The Device Manager Server service could not be found.");
                return true;
            }

            return StopServiceIfRunning(service);
        }

        /// <summary>
        /// Refreshes the cached status first, because a ServiceController obtained earlier may hold
        /// a stale value. Already stopped counts as success, a pending stop is waited on, and
        /// anything else goes to ServiceHelper.StopService.
        /// </summary>
        private static bool StopServiceIfRunning(ServiceController service)
        {
            service.Refresh();

            if (service.Status == ServiceControllerStatus.Stopped)
            {
                Log.Info("The {0} service is already stopped.", service.ServiceName);
                return true;
            }

            if (service.Status == ServiceControllerStatus.StopPending)
            {
                return WaitForStopped(service);
            }

            return ServiceHelper.StopService(service);
        }

        /// <summary>
        /// Only TimeoutException is caught, so reaching StopTimeout without the Stopped state
        /// returns false.
        /// </summary>
        private static bool WaitForStopped(ServiceController service)
        {
            try
            {
                Log.Info("Waiting for the {0} service to stop.", service.ServiceName);
                service.WaitForStatus(ServiceControllerStatus.Stopped, StopTimeout);
                Log.Info("The {0} service is stopped.", service.ServiceName);
                return true;
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Log.Warn("The {0} service did not reach the stopped state. {1}", service.ServiceName, ex);
                return false;
            }
        }
    }
}
