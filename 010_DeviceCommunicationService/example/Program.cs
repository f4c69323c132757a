/*
 * Command-line driver that resolves each device service from the dependency container and calls it
 * against one device in four groups: API discovery, certificates, date and time, then SIP. Later
 * calls reuse what earlier ones produced or named: the CSR is signed only when GetCsr succeeds,
 * the certificate ids "example", "example-ca" and "example-client" are the ones the HTTPS and
 * 802.1X calls refer to, and the SIP group runs only if discovery reported SIP support. Every
 * result goes through Print, one console line per call.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.DependencyInjection;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service;
using DeviceCommunication.Service.ApiDiscovery;
using DeviceCommunication.Service.Certificate;
using DeviceCommunication.Service.SessionInitiationProtocol;
using DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;
using DeviceCommunication.Service.TimeApi;

namespace DeviceCommunicationExample
{
    /// <summary>
    /// DeviceCommunicationExample.exe host:port [user] [password]: runs each device service of 010, as
    /// the server's container builds it, against that device and prints what each returns. A call the
    /// device refuses prints its reason, and the example goes on with the next.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DeviceCommunicationExample host:port [user] [password]");
                // Exit code 2 marks a usage error; a finished run returns 0 whatever the device
                // answered.
                return 2;
            }

            // User and password fall back to fixed defaults when they are not given on the command
            // line.
            var device = new DeviceConnectInfo(args[0], args.Length > 1 ? args[1] : "root", args.Length > 2 ? args[2] : "pass");
            // No call here can be cancelled, so each one runs until the device answers or the
            // transport fails.
            var ct = CancellationToken.None;
            var builder = new ContainerBuilder();
            builder.RegisterAllTypesInAssemblies("DeviceCommunication");
            // Every service call runs inside this block, before the container is disposed.
            using (var container = builder.Build())
            {
                var discovery = container.Resolve<IApiDiscoveryService>();
                var certificates = container.Resolve<ICertificateService>();
                var soap = container.Resolve<ICertificateSoapService>();
                var time = container.Resolve<ITimeApiService>();
                var sipApi = container.Resolve<ISipApi>();
                // A new CA key and certificate are made on each run, so the CA uploaded below
                // differs from run to run.
                var ca = new ExampleCertificates("CN=Example CA");

                var apiList = await discovery.GetApiListAsync(device, ct);
                // A reply without an API list gives an empty detail, which Print leaves off the
                // line.
                Print("GetApiList", apiList, apiList.ApiList == null ? "" : string.Join(", ", apiList.ApiList.Select(a => a.Id + " " + a.Version)));
                var config = await discovery.GetConfigDiscoveryAsync(device, ct);
                Print("GetConfigDiscovery", config, "capabilities " + config.Capabilities);
                var sip = await discovery.GetSipSupportInfoAsync(device, ct);
                Print("GetSipSupportInfo", sip, "SIP supported " + sip.IsSipSupported);

                // The id "example" given here is the one GetCsr, UploadCertificate and
                // SetHttpsStatus use next, so they act on this certificate.
                Print("CreateCertificate", await certificates.CreateCertificateAsync(device, "CN=example-device", "example",
                    DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(1), ct));
                var csr = await certificates.GetCsrAsync(device, "example", "CN=example-device,O=Example", ct);
                // Only the first line of the CSR text is printed; a missing CSR gives a null
                // detail.
                Print("GetCsr", csr, csr.Csr64Encoded?.Split('\n').FirstOrDefault());
                // SignCsr needs the request's PEM text, so a failed GetCsr skips the signing and
                // the upload.
                if (csr.IsValid)
                {
                    Print("UploadCertificate", await certificates.UploadCertificateAsync(device, ca.SignCsr(csr.Csr64Encoded), "example", ct));
                }

                // Uploaded under "example-ca", the name the 802.1X calls below give as their
                // trusted CA.
                Print("UploadCa", await certificates.UploadCaAsync(device, ca.CaPem, "example-ca", ct));
                var client = ca.NewClientCertificate("CN=example-client");
                // The client certificate and its key are uploaded together under "example-client",
                // which SetDot1XConfiguration then names as the client identity.
                Print("UploadCertificateWithPrivateKey", await certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "example-client", client.PrivateKey, ct));
                var caIdentities = await certificates.GetCaIdentitiesAsync(device, ct);
                Print("GetCaIdentities", caIdentities, string.Join(", ", caIdentities.CaIdentities));
                Print("SetDot1XTrustedCaCertificates", await certificates.SetDot1XTrustedCaCertificatesAsync(device, new[] { "example-ca" }, ct));
                Print("SetHttpsStatus", await soap.SetHttpsStatusAsync(device, "example", ct));
                Print("SetDot1XConfiguration", await soap.SetDot1XConfigurationAsync(device, "example-eap", new[] { "example-ca" }, "example-client", ct));

                // Reading the date and time before and after the two sets shows whether the device
                // applied them.
                await PrintDateTimeInfo(time, device, ct);
                // The time has DateTimeKind.Utc, so SetDateTimeAsync sends it without conversion.
                Print("SetDateTime", await time.SetDateTimeAsync(device, new DateTime(2025, 6, 1, 12, 0, 0, DateTimeKind.Utc), ct));
                // The true argument asks the device to enable daylight saving time for this zone.
                Print("SetPosixTimeZone", await time.SetPosixTimeZoneAsync(device, "CET-1CEST,M3.5.0,M10.5.0/3", true, ct));
                await PrintDateTimeInfo(time, device, ct);

                // The SIP calls depend on the discovery answer read at the start.
                if (sip.IsSipSupported)
                {
                    await RunSip(sipApi, device, ct);
                }
                else
                {
                    Console.WriteLine("SIP calls skipped: the device has no call service.");
                }
            }

            return 0;
        }

        private static async Task PrintDateTimeInfo(ITimeApiService time, DeviceConnectInfo device, CancellationToken ct)
        {
            var info = await time.GetDateTimeInfoAsync(device, ct);
            // The time detail is printed only for a valid answer, since a refused call carries no
            // date or time.
            Print("GetDateTimeInfo", info, info.IsValid ? $"{info.DateTime}, time zone {info.TimeZone}" : null);
        }

        /// <summary>
        /// Switches SIP on, adds a DTMF configuration and an account using it, lists the accounts, then removes both.
        /// </summary>
        private static async Task RunSip(ISipApi sipApi, DeviceConnectInfo device, CancellationToken ct)
        {
            // A failed read gives null, and the set then starts from an empty configuration
            // carrying only the two fields changed below.
            var configuration = await PrintSipConfiguration(sipApi, device, ct) ?? new SipConfigurationJson();
            configuration.SipEnabled = true;
            // The whole configuration read back is sent again with these two fields changed, so
            // the device's other settings go back as they were read.
            configuration.SipPort = 5070;
            Print("SetSipConfiguration", await sipApi.SetSipConfigurationAsync(device, new SipConfigurationData { SipConfiguration = configuration }, ct));
            // Read again to show what the device kept.
            await PrintSipConfiguration(sipApi, device, ct);

            // The id the device assigns to this DTMF configuration is what the account below
            // refers to.
            var dtmf = await sipApi.SetDtmfConfigurationAsync(device, "example-dtmf", ct);
            Print("SetDtmfConfiguration", dtmf, "id " + dtmf.DtmfConfigurationId);
            var account = new SipAccountJson
            {
                Enabled = true, Name = "example", UserId = "1001", Password = "secret", Registrar = "127.0.0.1",
                TransportMode = "UDP", DtmfConfigurationId = dtmf.DtmfConfigurationId
            };
            // The account has no Id, so the device adds it and returns the id it was stored under,
            // used for the removal below.
            var added = await sipApi.SetSipAccountAsync(device, new SipAccountData { SipAccount = account }, ct);
            Print("SetSipAccount", added, "id " + added.SipAccountId);
            await PrintSipAccounts(sipApi, device, ct);
            // The account, which refers to the DTMF configuration, is removed before the
            // configuration itself; the list read between shows it gone.
            Print("RemoveSipAccount", await sipApi.RemoveSipAccountAsync(device, added.SipAccountId, ct));
            await PrintSipAccounts(sipApi, device, ct);
            Print("RemoveDtmfConfiguration", await sipApi.RemoveDtmfConfigurationAsync(device, dtmf.DtmfConfigurationId, ct));
        }

        private static async Task<SipConfigurationJson> PrintSipConfiguration(ISipApi sipApi, DeviceConnectInfo device, CancellationToken ct)
        {
            var read = await sipApi.GetSipConfigurationAsync(device, ct);
            // Null both when the call failed, since no reply is read then, and when the reply
            // holds no configuration.
            var configuration = read.SipConfigurationData?.SipConfiguration;
            Print("GetSipConfiguration", read, configuration == null ? null : $"SIP enabled {configuration.SipEnabled}, port {configuration.SipPort}");
            return configuration;
        }

        private static async Task PrintSipAccounts(ISipApi sipApi, DeviceConnectInfo device, CancellationToken ct)
        {
            var accounts = await sipApi.GetSipAccountsAsync(device, ct);
            // A null list means the call failed; the detail then is left out.
            Print("GetSipAccounts", accounts, accounts.SipAccounts == null ? null
                : $"{accounts.SipAccounts.Count} account(s) " + string.Join(", ", accounts.SipAccounts.Select(a => $"{a.SipAccount.Id} {a.SipAccount.Name} {a.SipAccount.UserId}@{a.SipAccount.Registrar}")));
        }

        private static void Print(string job, ResponseInfo result, string detail = null)
        {
            // The status is cast to int so its number prints, such as "404 Not Found" rather than
            // the enum name; the detail follows " - " only when it is non-empty.
            Console.WriteLine($"{job}: valid {result.IsValid}, {(int)result.HttpStatusCode} {result.ReasonPhrase}{(string.IsNullOrEmpty(detail) ? "" : " - " + detail)}");
        }
    }
}
