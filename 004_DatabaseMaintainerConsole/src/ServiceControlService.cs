/*
 * Wraps Windows service control for the product's service, found by exact service name. Each
 * operation logs a warning and returns false when no such service is installed. Stopping and
 * starting run their blocking waits on a thread-pool task. They report false, rather than
 * throwing, when a wait exceeds the timeout.
 */
using System.ServiceProcess;
using System.Threading.Tasks;
using Axis.Core.Logging;
using DatabaseMaintenance;

namespace DatabaseMaintainerConsole
{
  public static class ServiceControlService
  {
    public static bool IsServiceRunning(string productName)
    {
      var service = GetService(productName);
      if (service == null)
      {
        Log.Warn("Can't find the service");
        return false;
      }

      // A service that is still starting counts as running, so the caller stops it and later
      // restarts it.
      return service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending;
    }

    public static async Task<bool> StopServiceAsync(string productName, System.TimeSpan timeout)
    {
      var service = GetService(productName);
      if (service == null)
      {
        Log.Warn("Can't find the service");
        return false;
      }

      return await Task.Run(() =>
      {
        // A start already in progress is waited out first; if the service does not reach Running
        // in time, the method gives up without stopping it.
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
            return false;
          }
        }

        // Stop is issued only when needed; a service that is already stopping is just waited on.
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
          return false;
        }
      });
    }

    public static async Task<bool> StartServiceAsync(string productName, System.TimeSpan timeout)
    {
      var service = GetService(productName);
      if (service == null)
      {
        Log.Warn("Can't find the service");
        return false;
      }

      return await Task.Run(() =>
      {
        Log.Info("Starting the service.");
        service.Start();

        try
        {
          Log.Info("Waiting for the service start.");
          // Returns true only if Running is reported within the timeout.
          service.WaitForStatus(ServiceControllerStatus.Running, timeout);
          Log.Info("The service reporting running state.");
          return true;
        }
        catch (System.ServiceProcess.TimeoutException)
        {
          return false;
        }
      });
    }

    private static ServiceController GetService(string serviceName)
    {
      Log.Debug("Getting the service");
      // Compares ServiceName with ==, so the match is case-sensitive and uses the service name,
      // not the display name; returns null when nothing matches.
      return System.Linq.Enumerable.FirstOrDefault(ServiceController.GetServices(), s => (s.ServiceName == serviceName));
    }
  }
}
