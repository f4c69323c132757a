using System;
using System.Threading;
using System.Threading.Tasks;

namespace Admin.Components.NetworkLogging
{
    public interface IWiresharkService
    {
        event EventHandler<EventArgs> MonitoringStateChanged;

        bool IsEnabled { get; }

        /// <summary>
        /// logFilePath is the file the capture is written to.
        /// </summary>
        Task StartNetworkMonitoringAsync(string logFilePath, CancellationToken ct);

        bool IsAvailable();
    }
}
