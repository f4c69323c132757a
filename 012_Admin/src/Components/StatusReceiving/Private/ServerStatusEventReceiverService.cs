/*
 * Receives server status messages on a configured UDP port and republishes them as three typed
 * events. StartReceiving binds the port first. If binding fails it logs and returns, and no
 * receiving happens. Otherwise it launches an endless receive loop and passes the loop's task to
 * FailOnFaulted instead of awaiting it. Each message is dispatched by its runtime type. Upgrade
 * events go through a factory that drops stale or unknown ones, blocked-port events go through a
 * factory that drops empty lists, and certificate ids are raised directly.
 */
using System;
using System.Threading.Tasks;
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;
using CA.Core.Udp;
using WindowsClientApi.Admin;

namespace Admin.Components.StatusReceiving.Private
{
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class ServerStatusEventReceiverService : IServerStatusEventReceiverService
    {
        public ServerStatusEventReceiverService(IServerStatusEventConfig serverStatusEventConfig, IUdpReceiver udpReceiver, 
            UpgradeStatusEventArgsFactory upgradeStatusEventArgsFactory, IncomingPortsBlockedEventArgsFactory incomingPortsBlockedEventArgsFactory)
        {
            this.serverStatusEventConfig = serverStatusEventConfig;
            this.udpReceiver = udpReceiver;
            this.upgradeStatusEventArgsFactory = upgradeStatusEventArgsFactory;
            this.incomingPortsBlockedEventArgsFactory = incomingPortsBlockedEventArgsFactory;
        }

        public event EventHandler<UpgradeStatusEventArgs> UpgradeStatusChanged;
        public event EventHandler<IncomingPortsBlockedEventArgs> IncomingPortsBlocked;
        public event EventHandler<CertificateIdEventArgs> CertificateIdChanged;
        
        /// <summary>
        /// Returns right after launching the loop; the events are raised later from the loop.
        /// </summary>
        public void StartReceiving()
        {
            if (!this.TryBindUpdPort())
            {
                return;
            }

            this.StartReceivingEventsAsync().FailOnFaulted();
        }

        /// <summary>
        /// A non-fatal exception from BindPort is logged with the port number and turned into
        /// false, so a busy port does not crash startup.
        /// </summary>
        private bool TryBindUpdPort()
        {
            try
            {
                udpReceiver.BindPort(this.serverStatusEventConfig.UdpPort);
                return true;
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Log.Warn("Failed to initialize UdpReceiver at port " + this.serverStatusEventConfig.UdpPort, ex);
                return false;
            }
        }

        /// <summary>
        /// Each pass starts the next receive before handling the previous message, so a new
        /// datagram can arrive while handlers run. On the first pass lastStatusEvent is still null,
        /// so the warning branch runs once before anything has arrived. Later, a null received
        /// value takes the same branch.
        /// </summary>
        private async Task StartReceivingEventsAsync()
        {
            ServerStatusEvent lastStatusEvent = null;

            while (true)
            {
                var task = udpReceiver.ReceiveAsync<ServerStatusEvent>();

                if (lastStatusEvent != null)
                {
                    Log.Debug($"Received server status event with time {lastStatusEvent.TimestampUtc}");

                    this.HandleStatusEvent(lastStatusEvent);
                }
                else
                {
                    Log.Warn("Unknown message received, ignore");
                }

                // There is no exit condition. The loop ends only if ReceiveAsync's task throws,
                // which faults the task handed to FailOnFaulted.
                lastStatusEvent = await task;
            }
        }

        /// <summary>
        /// Checks the runtime type in order. A non-null event of any other type matches no branch
        /// and is dropped without logging.
        /// </summary>
        private void HandleStatusEvent(ServerStatusEvent lastStatusEvent)
        {
            if (lastStatusEvent is DatabaseUpgradeStatusEvent dbUpgradeStatusEvent)
            {
                if (this.upgradeStatusEventArgsFactory.TryCreateEventArgs(dbUpgradeStatusEvent, out var eventArgs))
                {
                    this.UpgradeStatusChanged?.Invoke(this, eventArgs);
                }
            }
            else if (lastStatusEvent is IncomingPortsBlockedStatusEvent incomingPortsEvent)
            {
                if (this.incomingPortsBlockedEventArgsFactory.TryCreateEventArgs(incomingPortsEvent, out var eventArgs))
                {
                    this.IncomingPortsBlocked?.Invoke(this, eventArgs);
                }
            }
            else if (lastStatusEvent is CertificateIdStatusEvent certIdStatusEvent)
            {
                // Certificate events have no factory and no filtering, so every one raises
                // CertificateIdChanged.
                var eventArgs = new CertificateIdEventArgs(certIdStatusEvent.CertificateId);

                this.CertificateIdChanged?.Invoke(this, eventArgs);
            }
            else if (lastStatusEvent == null)
            {
                Log.Warn("Unknown message received, ignore");
            }
        }

        private readonly IServerStatusEventConfig serverStatusEventConfig;
        private readonly IUdpReceiver udpReceiver;
        private readonly UpgradeStatusEventArgsFactory upgradeStatusEventArgsFactory;
        private readonly IncomingPortsBlockedEventArgsFactory incomingPortsBlockedEventArgsFactory;
    }
}
