using System;
using System.ServiceProcess;
using Admin.Components.StatusReceiving;

namespace Admin.Process
{
    /// <summary>
    /// The service's state as polled, the server's upgrade state and certificate id as received.
    /// </summary>
    public interface IServiceStatus
    {
        event EventHandler StatusChanged;
        event EventHandler UpgradeStatusChanged;
        event EventHandler CertificateIdChanged;

        ServiceControllerStatus CurrentStatus { get; }

        UpgradeStatus CurrentUpgradeStatus { get; }

        string CertificateId { get; }
    }
}
