using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.DependencyInjection;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service;
using DeviceCommunication.Service.ApiDiscovery;
using DeviceCommunication.Service.Certificate;

namespace DeviceCommunicationExample
{
    /// <summary>
    /// DeviceCommunicationExample.exe host:port [user] [password]: runs each device service of 010, as
    /// the server's container builds it, against that device and prints what each returns.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DeviceCommunicationExample host:port [user] [password]");
                return 2;
            }

            var device = new DeviceConnectInfo(args[0], args.Length > 1 ? args[1] : "root", args.Length > 2 ? args[2] : "pass");
            var ct = CancellationToken.None;
            var builder = new ContainerBuilder();
            builder.RegisterAllTypesInAssemblies("DeviceCommunication");
            using (var container = builder.Build())
            {
                var discovery = container.Resolve<IApiDiscoveryService>();
                var certificates = container.Resolve<ICertificateService>();
                var soap = container.Resolve<ICertificateSoapService>();
                var ca = new ExampleCertificates("CN=Example CA");

                var apiList = await discovery.GetApiListAsync(device, ct);
                Print("GetApiList", apiList, apiList.ApiList == null ? "" : string.Join(", ", apiList.ApiList.Select(a => a.Id + " " + a.Version)));
                var config = await discovery.GetConfigDiscoveryAsync(device, ct);
                Print("GetConfigDiscovery", config, "capabilities " + config.Capabilities);
                var sip = await discovery.GetSipSupportInfoAsync(device, ct);
                Print("GetSipSupportInfo", sip, "SIP supported " + sip.IsSipSupported);

                Print("CreateCertificate", await certificates.CreateCertificateAsync(device, "CN=example-device", "example",
                    DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(1), ct));
                var csr = await certificates.GetCsrAsync(device, "example", "CN=example-device,O=Example", ct);
                Print("GetCsr", csr, csr.Csr64Encoded?.Split('\n').FirstOrDefault());
                Print("UploadCertificate", await certificates.UploadCertificateAsync(device, ca.SignCsr(csr.Csr64Encoded), "example", ct));
                Print("UploadCa", await certificates.UploadCaAsync(device, ca.CaPem, "example-ca", ct));
                var client = ca.NewClientCertificate("CN=example-client");
                Print("UploadCertificateWithPrivateKey", await certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "example-client", client.PrivateKey, ct));
                var caIdentities = await certificates.GetCaIdentitiesAsync(device, ct);
                Print("GetCaIdentities", caIdentities, string.Join(", ", caIdentities.CaIdentities));
                Print("SetDot1XTrustedCaCertificates", await certificates.SetDot1XTrustedCaCertificatesAsync(device, new[] { "example-ca" }, ct));
                Print("SetHttpsStatus", await soap.SetHttpsStatusAsync(device, "example", ct));
                Print("SetDot1XConfiguration", await soap.SetDot1XConfigurationAsync(device, "example-eap", new[] { "example-ca" }, "example-client", ct));
            }

            return 0;
        }

        private static void Print(string job, ResponseInfo result, string detail = null)
        {
            Console.WriteLine($"{job}: valid {result.IsValid}, {(int)result.HttpStatusCode} {result.ReasonPhrase}{(string.IsNullOrEmpty(detail) ? "" : " - " + detail)}");
        }
    }
}
