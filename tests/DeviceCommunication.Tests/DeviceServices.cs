/*
 * Builds a container over the DeviceCommunication assembly and resolves five service interfaces
 * once. It exposes them with a StandInDevice and a test CA for DeviceServiceTests, which shares
 * one instance as a class fixture. Dispose releases the container before the device.
 */
using System;
using Axis.DependencyInjection;
using DeviceCommunication.Service.ApiDiscovery;
using DeviceCommunication.Service.Certificate;
using DeviceCommunication.Service.SessionInitiationProtocol;
using DeviceCommunication.Service.TimeApi;

namespace DeviceCommunication.Tests
{
    /// <summary>010's services as the server's container builds them, and a stand-in device to call.</summary>
    public sealed class DeviceServices : IDisposable
    {
        /// <summary>
        /// The container is kept only so Dispose can release it.
        /// </summary>
        private readonly IResolver container;

        public DeviceServices()
        {
            var builder = new ContainerBuilder();
            builder.RegisterAllTypesInAssemblies("DeviceCommunication");
            container = builder.Build();
            Discovery = container.Resolve<IApiDiscoveryService>();
            Certificates = container.Resolve<ICertificateService>();
            Soap = container.Resolve<ICertificateSoapService>();
            Time = container.Resolve<ITimeApiService>();
            Sip = container.Resolve<ISipApi>();
        }

        public StandInDevice StandIn { get; } = new StandInDevice();
        public IApiDiscoveryService Discovery { get; }
        public ICertificateService Certificates { get; }
        public ICertificateSoapService Soap { get; }
        public ITimeApiService Time { get; }
        public ISipApi Sip { get; }
        /// <summary>
        /// This CA signs the devices' CSRs, issues client certificates, and supplies the PEM that
        /// the tests upload as a trusted CA.
        /// </summary>
        public DeviceCommunicationExample.ExampleCertificates Ca { get; } = new DeviceCommunicationExample.ExampleCertificates("CN=Tests CA");

        public void Dispose()
        {
            container.Dispose();
            StandIn.Dispose();
        }
    }
}
