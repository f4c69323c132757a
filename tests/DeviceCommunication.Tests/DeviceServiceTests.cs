using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service.ApiDiscovery;
using Xunit;

namespace DeviceCommunication.Tests
{
    /// <summary>Each of 010's device jobs against the stand-in device.</summary>
    public class DeviceServiceTests : IClassFixture<DeviceServices>
    {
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
        public async Task Wrong_credentials_give_an_invalid_result_with_the_status()
        {
            var stranger = new DeviceConnectInfo(device.Address, "root", "wrong");

            var result = await services.Discovery.GetApiListAsync(stranger, Ct);

            Assert.False(result.IsValid);
            Assert.Equal(HttpStatusCode.Unauthorized, result.HttpStatusCode);
            Assert.Null(result.ApiList);
        }

        [Fact]
        public async Task GetConfigDiscovery_reads_the_capabilities()
        {
            var result = await services.Discovery.GetConfigDiscoveryAsync(device, Ct);

            Assert.True(result.IsValid);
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

            var result = await services.Certificates.GetCsrAsync(device, "csr", "CN=csr,O=Tests", Ct);

            Assert.True(result.IsValid);
            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", result.Csr64Encoded);
        }

        [Fact]
        public async Task UploadCertificate_takes_the_signed_certificate_for_the_devices_key()
        {
            await Create("signed");
            var csr = await services.Certificates.GetCsrAsync(device, "signed", "CN=signed", Ct);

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
            var result = await services.Certificates.UploadCaAsync(device, "not a certificate", "bad-ca", Ct);

            Assert.False(result.IsValid);
            Assert.Contains("certificate is not a certificate", result.ReasonPhrase);
        }

        [Fact]
        public async Task UploadCertificateWithPrivateKey_adds_the_certificate()
        {
            var client = services.Ca.NewClientCertificate("CN=with-key");

            var result = await services.Certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "with-key", client.PrivateKey, Ct);

            Assert.True(result.IsValid);
        }

        [Theory]
        [InlineData("trusted-ca", true)]
        [InlineData("unknown-ca", false)]
        public async Task SetDot1XTrustedCaCertificates_needs_known_ca_aliases(string alias, bool valid)
        {
            await services.Certificates.UploadCaAsync(device, services.Ca.CaPem, "trusted-ca", Ct);

            var result = await services.Certificates.SetDot1XTrustedCaCertificatesAsync(device, new[] { alias }, Ct);

            Assert.Equal(valid, result.IsValid);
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
            var client = services.Ca.NewClientCertificate("CN=dot1x");
            await services.Certificates.UploadCertificateWithPrivateKeyAsync(device, client.Certificate, "dot1x", client.PrivateKey, Ct);
            await services.Certificates.UploadCaAsync(device, services.Ca.CaPem, "dot1x-ca", Ct);

            var result = await services.Soap.SetDot1XConfigurationAsync(device, "dot1x-eap", new[] { "dot1x-ca" }, "dot1x", Ct);

            Assert.True(result.IsValid);
        }

        private Task<Service.Certificate.CreateCertificateResponseInfo> Create(string alias) =>
            services.Certificates.CreateCertificateAsync(device, "CN=" + alias, alias, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow.AddYears(1), Ct);
    }
}
