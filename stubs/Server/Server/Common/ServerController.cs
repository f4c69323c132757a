// Stand-in for the maker's Server library: the server's controller. A plain stand-in: when started it only publishes the database backup facade on the IPC channel.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Axis.Core.Logging;
using Axis.DependencyInjection;
using CA.Core.ApplicationSettings;
using Server.Common.DatabaseHandling;
using Server.Common.IpcChannel;
using WindowsClientApi.Common.IpcRemoteFacades.DatabaseBackup;

namespace Server.Common
{
    public class ServerController : IServerController
    {
        private readonly AxisProduct product;
        private readonly IResolver resolver;
        private System.Runtime.Remoting.Channels.Ipc.IpcChannel channel;
        private MarshalByRefObject backupFacade;

        public ServerController(AxisProduct product, IResolver resolver)
        {
            this.product = product;
            this.resolver = resolver;
        }

        public bool IsStarted => channel != null;

        public void StartInWindowsServiceMode() => Start();

        public void Resume() => Start();

        /// <summary>Opens the IPC channel at the registered port name and publishes the backup facade under the registered name.</summary>
        public void Start()
        {
            if (IsStarted)
            {
                return;
            }

            var portName = SettingsService.Get<IIpcChannelConfiguration>().PortName;
            var backupName = SettingsService.Get<IDatabaseBackupFacadeConfiguration>().InterfaceName;
            channel = new System.Runtime.Remoting.Channels.Ipc.IpcChannel(portName);
            ChannelServices.RegisterChannel(channel, false);
            backupFacade = (MarshalByRefObject)resolver.Resolve<IDatabaseBackupFacade>();
            RemotingServices.Marshal(backupFacade, backupName, typeof(IDatabaseBackupFacade));
            Log.Info("{0} server started: ipc://{1}/{2}", product, portName, backupName);
        }

        public void StopServer(bool restart)
        {
            if (!IsStarted)
            {
                return;
            }

            RemotingServices.Disconnect(backupFacade);
            ChannelServices.UnregisterChannel(channel);
            channel = null;
            Log.Info("{0} server stopped", product);
            if (restart)
            {
                Start();
            }
        }
    }
}
