/*
 * Calls each service of the DeviceServices fixture against its StandIn device. xunit creates that
 * fixture once and shares it across these tests. Tests that need a key first call Create, which
 * asks the device to make a certificate under an alias, valid from now for one year. Later calls
 * refer to that key by its alias. Because the device is shared, each test uses its own aliases and
 * names.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service;
using DeviceCommunication.Service.ApiDiscovery;
using DeviceCommunication.Service.SessionInitiationProtocol;
using DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;
using Xunit;

namespace DeviceCommunication.Tests
{
    /// <summary>Each of 010's device jobs against the stand-in device.</summary>
    public class DeviceServiceTests : IClassFixture<DeviceServices>
    {
        /// <summary>
        /// No test cancels, so all calls share a token that is never cancelled.
        /// </summary>
        private static readonly CancellationToken Ct = CancellationToken.None;
        private readonly DeviceServices services;
        private readonly DeviceConnectInfo device;

        public DeviceServiceTests(DeviceServices services)
        {
            this.services = services;
            device = services.StandIn.Device;
        }

        [Fact]
        public async Task GetApiList_lists_the_devices_apis()
        {
            var result = await services.Discovery.GetApiListAsync(device, Ct);

            Assert.True(result.IsValid);
            Assert.Contains(result.ApiList, a => a.Id == "api-discovery");
        }

        [Fact]
        public async Task Wrong_credentials_give_invalid_results_with_the_status()
        {
            // The same address with a wrong password. Each service is expected to return an
            // invalid result carrying the status, not to throw.
            var stranger = new DeviceConnectInfo(device.Address, "root", "wrong");

            var apiList = await services.Discovery.GetApiListAsync(stranger, Ct);
            var csr = await services.Certificates.GetCsrAsync(stranger, "csr", "CN=csr", Ct);
            var time = await services.Time.GetDateTimeInfoAsync(stranger, Ct);
            var accounts = await services.Sip.GetSipAccountsAsync(stranger, Ct);

            // Comparing a tuple checks validity and status together in one assert per response.
            Assert.All(new ResponseInfo[] { apiList, csr, time, accounts },
                r => Assert.Equal((false, HttpStatusCode.Unauthorized), (r.IsValid, r.HttpStatusCode)));
            Assert.Null(apiList.ApiList);
        }

        [Fact]
        public async Task GetConfigDiscovery_reads_the_capabilities()
        {
            var result = await services.Discovery.GetConfigDiscoveryAsync(device, Ct);

            Assert.True(result.IsValid);
            // The check is an exact equality, so a capability missing from or added to the
            // device's answer fails it.
            Assert.Equal(Capabilities.Cert | Capabilities.OidcSetup | Capabilities.Ssh | Capabilities.NetworkSettings, result.Capabilities);
        }

        [Fact]
        public async Task GetSipSupportInfo_reads_the_call_service_capability()
        {
            var result = await services.Discovery.GetSipSupportInfoAsync(device, Ct);

            Assert.True(result.IsValid);
            Assert.True(result.IsSipSupported);
        }

        [Fact]
        public async Task CreateCertificate_makes_the_alias()
        {
            var result = await Create("created");

            Assert.True(result.IsValid);
        }

        [Fact]
        public async Task GetCsr_returns_the_request_for_the_devices_key()
        {
            await Create("csr");

            // The CSR is asked for an alias whose key already exists, because Create ran first.
            var result = await services.Certificates.GetCsrAsync(device, "csr", "CN=csr,O=Tests", Ct);

            Assert.True(result.IsValid);
            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", result.Csr64Encoded);
        }

        [Fact]
        public async Task UploadCertificate_takes_the_signed_certificate_for_the_devices_key()
        {
            await Create("signed");
            var csr = await services.Certificates.GetCsrAsync(device, "signed", "CN=signed", Ct);

            // The full round trip: the device makes the key and CSR, the test CA signs the CSR,
            // and the signed certificate is uploaded under the same alias.
            var signed = await services.Certificates.UploadCertificateAsync(device, services.Ca.SignCsr(csr.Csr64Encoded), "signed", Ct);

            Assert.True(signed.IsValid);
        }

        [Fact]
        public async Task UploadCa_is_listed_by_GetCaIdentities()
        {
            var upload = await services.Certificates.UploadCaAsync(device, services.Ca.CaPem, "listed-ca", Ct);

            var identities = await services.Certificates.GetCaIdentitiesAsync(device, Ct);

            Assert.True(upload.IsValid);
            Assert.Contains("listed-ca", identities.CaIdentities);
        }

        [Fact]
        public async Task UploadCa_failure_carries_the_devices_answer_in_the_reason()
        {
            // The device rejects invalid PEM, and its answer text is expected in ReasonPhrase.
            var result = await services.Certificates.UploadCaAsync(device, "not a certificate", "bad-ca", Ct);

            Assert.False(result.IsValid);
            Assert.Contains("certificate is not a certificate", result.ReasonPhrase);
        }

        [Fact]
        public async Task UploadCertificateWithPrivateKey_adds_the_certificate()
        {
            // The test CA issues both the certificate and its private key, and both are uploaded
            // together.
            var client = services.Ca.NewClientCertificate("CN=with-key");

            var result = await services.Certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "with-key", client.PrivateKey, Ct);

            Assert.True(result.IsValid);
        }

        [Fact]
        public async Task SetDot1XTrustedCaCertificates_takes_an_uploaded_ca_alias()
        {
            // The CA must be on the device under this alias before it can be named as trusted.
            await services.Certificates.UploadCaAsync(device, services.Ca.CaPem, "trusted-ca", Ct);

            var result = await services.Certificates.SetDot1XTrustedCaCertificatesAsync(device, new[] { "trusted-ca" }, Ct);

            Assert.True(result.IsValid);
        }

        [Fact]
        public async Task SetHttpsStatus_switches_https_to_the_certificate()
        {
            await Create("https");

            var result = await services.Soap.SetHttpsStatusAsync(device, "https", Ct);

            Assert.True(result.IsValid);
        }

        [Fact]
        public async Task SetDot1XConfiguration_sets_eap_tls_with_the_client_certificate()
        {
            // 802.1X needs a client certificate with its key and a trusted CA, and both must be
            // uploaded before the configuration names their aliases.
            var client = services.Ca.NewClientCertificate("CN=dot1x");
            await services.Certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "dot1x", client.PrivateKey, Ct);
            await services.Certificates.UploadCaAsync(device, services.Ca.CaPem, "dot1x-ca", Ct);

            var result = await services.Soap.SetDot1XConfigurationAsync(device, "dot1x-eap", new[] { "dot1x-ca" }, "dot1x", Ct);

            Assert.True(result.IsValid);
        }

        [Fact]
        public async Task SetDateTime_and_SetPosixTimeZone_are_read_back_by_GetDateTimeInfo()
        {
            var set = new DateTime(2025, 6, 1, 12, 0, 0, DateTimeKind.Utc);

            var setTime = await services.Time.SetDateTimeAsync(device, set, Ct);
            var setZone = await services.Time.SetPosixTimeZoneAsync(device, "CET-1CEST,M3.5.0,M10.5.0/3", true, Ct);
            var info = await services.Time.GetDateTimeInfoAsync(device, Ct);

            Assert.True(setTime.IsValid && setZone.IsValid && info.IsValid);
            // The device clock keeps running between the set and the read, so the readback may be
            // 0 to 30 seconds later. An earlier time fails the check. Parsing to a DateTimeOffset
            // takes the device's offset into account.
            Assert.InRange(DateTimeOffset.Parse(info.DateTime, System.Globalization.CultureInfo.InvariantCulture) - set, TimeSpan.Zero, TimeSpan.FromSeconds(30));
            Assert.Equal("CET-1CEST,M3.5.0,M10.5.0/3", info.TimeZone);
        }

        [Fact]
        public async Task Sip_configuration_and_accounts_are_set_read_back_and_removed()
        {
            // The current configuration is read and only two fields are changed, so the write
            // keeps the device's other values.
            var configuration = (await services.Sip.GetSipConfigurationAsync(device, Ct)).SipConfigurationData.SipConfiguration;
            configuration.SipEnabled = true;
            configuration.SipPort = 5070;
            var setConfiguration = await services.Sip.SetSipConfigurationAsync(device, new SipConfigurationData { SipConfiguration = configuration }, Ct);
            var readConfiguration = (await services.Sip.GetSipConfigurationAsync(device, Ct)).SipConfigurationData.SipConfiguration;
            // The DTMF configuration comes first because the account refers to its id.
            var dtmf = await services.Sip.SetDtmfConfigurationAsync(device, "tests-dtmf", Ct);
            var account = new SipAccountJson { Enabled = true, Name = "tests", UserId = "1001", Registrar = "127.0.0.1", DtmfConfigurationId = dtmf.DtmfConfigurationId };
            var added = await services.Sip.SetSipAccountAsync(device, new SipAccountData { SipAccount = account }, Ct);
            var listed = await services.Sip.GetSipAccountsAsync(device, Ct);
            // Removal uses the id returned by the add.
            var removed = await services.Sip.RemoveSipAccountAsync(device, added.SipAccountId, Ct);
            var afterRemove = await services.Sip.GetSipAccountsAsync(device, Ct);
            // The DTMF configuration is removed last, after the account that referred to it.
            var removedDtmf = await services.Sip.RemoveDtmfConfigurationAsync(device, dtmf.DtmfConfigurationId, Ct);

            Assert.True(setConfiguration.IsValid && dtmf.IsValid && added.IsValid && removed.IsValid && removedDtmf.IsValid);
            Assert.Equal((true, 5070), (readConfiguration.SipEnabled, readConfiguration.SipPort));
            // Single requires the listed accounts to hold exactly the one added here.
            var stored = Assert.Single(listed.SipAccounts).SipAccount;
            Assert.Equal((added.SipAccountId, "1001", dtmf.DtmfConfigurationId), (stored.Id, stored.UserId, stored.DtmfConfigurationId));
            Assert.Empty(afterRemove.SipAccounts);
        }

        private Task<Service.Certificate.CreateCertificateResponseInfo> Create(string alias) =>
            services.Certificates.CreateCertificateAsync(device, "CN=" + alias, alias, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(1), Ct);
    }
}
