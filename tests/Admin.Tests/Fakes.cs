using System;
using System.ServiceProcess;
using Admin.Components.StatusReceiving;
using Admin.Data;
using Admin.Process;
using Axis.UI.UIDispatcher;
using CA.Core.ApplicationSettings;

namespace Admin.Tests
{
    internal class InlineDispatcher : IDispatcherService
    {
        public void DispatchOnUIThread(Action action) => action();
        public void BeginDispatchOnUIThread(Action action) => action();
    }

    internal class PortConfig : IServerStatusEventConfig
    {
        public int UdpPort { get; set; }
    }

    /// <summary>The service as the console helper would report it; Status can change between polls.</summary>
    internal class FakeServiceCommands : IServiceCommands
    {
        public volatile ServiceControllerStatus Status = ServiceControllerStatus.Stopped;
        public ServiceControllerStatus GetServiceStatus() => Status;
        public void Start(EventHandler<ServiceProcessEventArgs> callback) { }
        public void Stop(EventHandler<ServiceProcessEventArgs> callback) { }
        public void Restart(EventHandler<ServiceProcessEventArgs> callback) { }
        public void Save(ServerSettings serverSettings, WebServiceSettings webServiceSettings, EventHandler<ServiceProcessEventArgs> callback) { }
    }

    internal class FakeServiceStatus : IServiceStatus
    {
        public event EventHandler StatusChanged { add { } remove { } }
        public event EventHandler UpgradeStatusChanged { add { } remove { } }
        public event EventHandler CertificateIdChanged { add { } remove { } }
        public ServiceControllerStatus CurrentStatus => ServiceControllerStatus.Running;
        public UpgradeStatus CurrentUpgradeStatus => new UpgradeStatus();
        public string CertificateId { get; set; }
    }

    /// <summary>The server's folder where the test makes its databases.</summary>
    internal class ServerFolder : ILocations
    {
        public ServerFolder(string path) => UnversionedServerApplicationPath = path;
        public string ApplicationAssemblyDirectory => null;
        public string UnversionedServerApplicationPath { get; }
        public string ServerDebugLogFolderPathCurrentVersion => UnversionedServerApplicationPath;
        public string InstallationDebugLogFolderPathCurrentVersion => null;
        public string FirmwareFilesFolderPath => null;
    }
}
