using System;

namespace Admin.Components.StatusReceiving
{
    /// <summary>
    /// Receives the server's status messages and raises one event per kind.
    /// </summary>
    public interface IServerStatusEventReceiverService
    {
        event EventHandler<UpgradeStatusEventArgs> UpgradeStatusChanged;
        event EventHandler<IncomingPortsBlockedEventArgs> IncomingPortsBlocked;
        event EventHandler<CertificateIdEventArgs> CertificateIdChanged;

        void StartReceiving();
    }
}
