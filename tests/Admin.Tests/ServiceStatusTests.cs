using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceProcess;
using System.Threading.Tasks;
using AcmConfig.ApplicationSettings;
using Admin.Components.StatusReceiving;
using Admin.Components.StatusReceiving.Private;
using Admin.Data;
using Admin.Process;
using CA.Core;
using CA.Core.Udp;
using WindowsClientApi.Admin;
using Xunit;

namespace Admin.Tests
{
    /// <summary>
    /// The service status job: ServiceStatus polls the service and takes the server's status
    /// messages from the UDP receiver, as the container joins them.
    /// </summary>
    public class ServiceStatusTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly FakeServiceCommands serviceCommands = new FakeServiceCommands();
        private readonly int port = FreeUdpPort();
        private readonly ServiceStatus serviceStatus;

        public ServiceStatusTests()
        {
            var productInformation = new AcmProductInformation(AxisProductType.Acm);
            var receiver = new ServerStatusEventReceiverService(new PortConfig { UdpPort = port }, new UdpReceiver(),
                new UpgradeStatusEventArgsFactory(), new IncomingPortsBlockedEventArgsFactory());
            serviceStatus = new ServiceStatus(serviceCommands, receiver, new InlineDispatcher(),
                new AdminConfiguration(productInformation), productInformation);
        }

        [Fact]
        public async Task ServiceStateChange_RaisesStatusChanged()
        {
            var changed = new TaskCompletionSource<ServiceControllerStatus>();
            serviceStatus.StatusChanged += (s, e) => changed.TrySetResult(serviceStatus.CurrentStatus);

            serviceCommands.Status = ServiceControllerStatus.Running;

            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(Timeout)));
            Assert.Equal(ServiceControllerStatus.Running, changed.Task.Result);
        }

        [Fact]
        public async Task UpgradeMessage_UpdatesUpgradeStatus()
        {
            Assert.Equal(UpgradeMode.None, serviceStatus.CurrentUpgradeStatus.Mode);
            var changed = new TaskCompletionSource<UpgradeStatus>();
            serviceStatus.UpgradeStatusChanged += (s, e) => changed.TrySetResult(serviceStatus.CurrentUpgradeStatus);

            Send(new DatabaseUpgradeStatusEvent
            {
                TimestampUtc = DateTime.UtcNow, Mode = DatabaseUpgradeMode.Upgrading, DatabaseName = "ADM.FDB",
                CurrentVersion = 5, TargetVersion = 7, CurrentProgressPercent = 40
            });

            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(Timeout)));
            var status = changed.Task.Result;
            Assert.Equal(UpgradeMode.Upgrading, status.Mode);
            Assert.Equal("ADM.FDB", status.DatabaseName);
            Assert.Equal(5, status.CurrentDatabaseVersion);
            Assert.Equal(7, status.UpgradeTargetVersion);
        }

        [Fact]
        public async Task CertificateMessage_SetsCertificateId()
        {
            var changed = new TaskCompletionSource<string>();
            serviceStatus.CertificateIdChanged += (s, e) => changed.TrySetResult(serviceStatus.CertificateId);

            Send(new CertificateIdStatusEvent { TimestampUtc = DateTime.UtcNow, CertificateId = "AB:CD" });

            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(Timeout)));
            Assert.Equal("AB:CD", changed.Task.Result);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void UpgradeMessages_NotNewerThanTheLastAccepted_AreDropped(int secondsAfterFirst, bool expected)
        {
            var factory = new UpgradeStatusEventArgsFactory();
            var first = new DateTime(2026, 12, 14, 1, 0, 0, DateTimeKind.Utc);
            Assert.True(factory.TryCreateEventArgs(new DatabaseUpgradeStatusEvent { TimestampUtc = first, Mode = DatabaseUpgradeMode.Done }, out _));

            var accepted = factory.TryCreateEventArgs(
                new DatabaseUpgradeStatusEvent { TimestampUtc = first.AddSeconds(secondsAfterFirst), Mode = DatabaseUpgradeMode.BackupDatabase },
                out var eventArgs);

            Assert.Equal(expected, accepted);
            Assert.Equal(expected, eventArgs?.UpgradeStatus.Mode == UpgradeMode.BackingUp);
        }

        /// <summary>Sends a message as the server does: one DataContract-serialized ServerStatusEvent per datagram.</summary>
        private void Send(ServerStatusEvent message)
        {
            using (var stream = new MemoryStream())
            using (var client = new UdpClient())
            {
                new DataContractSerializer(typeof(ServerStatusEvent)).WriteObject(stream, message);
                client.Send(stream.ToArray(), (int)stream.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        private static int FreeUdpPort()
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
            }
        }
    }
}
