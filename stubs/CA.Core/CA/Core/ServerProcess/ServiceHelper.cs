// Stand-in for the maker's CA.Core library: ServiceHelper, written from its callers, over ServiceController.
using System;
using System.Linq;
using System.ServiceProcess;
using Axis.Core.Logging;

namespace CA.Core.ServerProcess
{
    public static class ServiceHelper
    {
        private static readonly TimeSpan StopTimeout = TimeSpan.FromMinutes(2.0);

        /// <summary>The installed service of that name, or null.</summary>
        public static ServiceController GetService(string serviceName) =>
            ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName);

        /// <summary>Stops the service and waits for it; false when it cannot be stopped in time.</summary>
        public static bool StopService(ServiceController service)
        {
            try
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, StopTimeout);
                return true;
            }
            catch (InvalidOperationException ex)
            {
                Log.Warn("Could not stop the {0} service. {1}", service.ServiceName, ex);
                return false;
            }
            catch (System.ServiceProcess.TimeoutException ex)
            {
                Log.Warn("The {0} service did not stop in time. {1}", service.ServiceName, ex);
                return false;
            }
        }
    }
}
