/*
 * Stops and starts a service, each step bounded by a timeout and reporting its outcome as a bool.
 */
using System;
using System.Threading.Tasks;

namespace Admin.ServiceControl
{
    public interface IServiceControlService
    {
        bool IsServiceRunning { get; }

        Task<bool> StopServiceAsync(TimeSpan timeout);

        Task<bool> StartServiceAsync(TimeSpan timeout);
    }
}
