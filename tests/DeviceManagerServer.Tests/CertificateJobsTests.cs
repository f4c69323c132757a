/*
 * Exercises the server's certificate endpoints with a signed-in client. Authorities are generated
 * or imported, listed, exported in several formats and deleted, and the TLS and 802.1X settings
 * are written, read back and checked against those authorities. GenerateAsync, ImportAsync and
 * DeleteAsync are the helpers the tests share. One test restarts the host on the same database to
 * check that old key-value entries move into the settings. JobPoll, which the other test classes
 * also use, reads a job's status until none of its devices is queued or running.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// Certificate authorities (api/certificates), the TLS and 802.1X settings (api/settings/certificate),
/// the time zone and the job endpoints through the real Program. Authorities land in the OS store of the
/// user running the tests; each test deletes the ones it adds.
/// </summary>
[Collection(ServerCollection.Name)]
public class CertificateJobsTests(ServerFactory factory)
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own signed-in
    /// client.
    /// </summary>
    private readonly HttpClient client = factory.SignedInClient();

    /// <summary>
    /// Asks the server for a self-signed authority and returns its thumbprint. The test fails
    /// unless the answer is 201 Created and the generated authority reports a private key.
    /// </summary>
    private async Task<string> GenerateAsync(string algorithm, string spec, string name)
    {
        var response = await client.PostAsJsonAsync("api/certificates/self-signed",
            new { commonName = name, organization = "Org", keyEncryptionAlgorithm = algorithm, keyEncryptionAlgorithmSpec = spec });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var body = (await response.Content.ReadFromJsonAsync<JsonObject>())!;
        Assert.True(body["chainEndpoint"]!["hasPrivateKey"]!.GetValue<bool>());
        return body["chainEndpoint"]!["thumbprint"]!.GetValue<string>();
    }

    /// <summary>
    /// Expects 204 No Content. A second delete of the same thumbprint is 404, as the first theory
    /// checks.
    /// </summary>
    private async Task DeleteAsync(string thumbprint) =>
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"api/certificates/{thumbprint}")).StatusCode);

    /// <summary>
    /// The test expects RSA with an empty spec to produce a 4096-bit key. Both EC curves are
    /// expected to be signed with SHA-256 ECDSA whatever their key size.
    /// </summary>
    [Theory]
    [InlineData("rsa", "2048", "sha256RSA", 2048)]
    [InlineData("RSA", "", "sha256RSA", 4096)]
    [InlineData("ec", "nist256", "sha256ECDSA", 256)]
    [InlineData("ec", "nist384", "sha256ECDSA", 384)]
    public async Task SelfSigned_IsGeneratedListedExportedAndDeleted(string algorithm, string spec, string signature, int keySize)
    {
        var thumbprint = await GenerateAsync(algorithm, spec, $"Test CA {algorithm} {spec}");

        // With format=der the listed chain is a base64 DER certificate, which is why it can be
        // loaded straight from the decoded bytes.
        var list = (await client.GetFromJsonAsync<JsonArray>("api/certificates?format=der"))!;
        var listed = list.Single(c => c!["chainEndpoint"]!["thumbprint"]!.GetValue<string>() == thumbprint)!;
        var certificate = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(listed["certificateAuthorityChain"]!.GetValue<string>()));
        Assert.Equal(signature, certificate.SignatureAlgorithm.FriendlyName);
        // The RSA key is tried first and the ECDsa key otherwise, so one assertion covers both
        // algorithms. The EC cases expect a KeySize of 256 or 384.
        Assert.Equal(keySize, (certificate.GetRSAPublicKey() as AsymmetricAlgorithm ?? certificate.GetECDsaPublicKey())!.KeySize);

        await DeleteAsync(thumbprint);
        // A 404 on the repeat delete shows that the first delete really removed the authority.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"api/certificates/{thumbprint}")).StatusCode);
    }

    [Fact]
    public async Task Export_GivesEachFormatWithAndWithoutThePrivateKey()
    {
        var thumbprint = await GenerateAsync("ec", "nist256", "Test CA export");
        // Local helper that returns the certificateAuthorityChain string exported for one format
        // and one private-key choice.
        async Task<string> Export(string format, bool key) =>
            (await client.GetFromJsonAsync<JsonObject>($"api/certificates/{thumbprint}?format={format}&withPrivateKey={key}"))!
                ["certificateAuthorityChain"]!.GetValue<string>();

        // PEM is text, so the presence of a PRIVATE KEY block shows whether the key was included.
        // PFX comes back as base64 and is opened with an empty password, and its first certificate
        // tells whether the key travelled with it.
        Assert.Contains("PRIVATE KEY", await Export("pem", true));
        Assert.DoesNotContain("PRIVATE KEY", await Export("pem", false));
        Assert.True(X509CertificateLoader.LoadPkcs12Collection(Convert.FromBase64String(await Export("pfx", true)), "")[0].HasPrivateKey);
        Assert.False(X509CertificateLoader.LoadPkcs12Collection(Convert.FromBase64String(await Export("pfx", false)), "")[0].HasPrivateKey);
        // DER holds only the certificate, so its thumbprint must equal the generated one.
        Assert.Equal(thumbprint, X509CertificateLoader.LoadCertificate(Convert.FromBase64String(await Export("der", false))).Thumbprint);
        // p7b is refused with 400 rather than exported.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync($"api/certificates/{thumbprint}?format=p7b&withPrivateKey=false")).StatusCode);
        await DeleteAsync(thumbprint);
    }

    /// <summary>
    /// Creates a 2048-bit RSA certificate valid from yesterday for 30 days, with basic constraints
    /// that mark it as an authority or not. The random GUID in the subject gives every call a
    /// distinct thumbprint, so runs never meet an earlier import. The PEM key is exported before
    /// the using disposes the key.
    /// </summary>
    private static (X509Certificate2 Certificate, string KeyPem) MakeCertificate(bool authority)
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest($"CN=Imported {Guid.NewGuid():N}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // The last argument marks the extension critical. The path length 0 has no effect because
        // hasPathLengthConstraint is false.
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(authority, false, 0, true));
        var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
        return (certificate, key.ExportRSAPrivateKeyPem());
    }

    /// <summary>
    /// Sends the file as the multipart field fileContent. The passPhrase field is added only when a
    /// phrase is given, so leaving it out and sending an empty phrase are different requests.
    /// </summary>
    private async Task<HttpResponseMessage> ImportAsync(byte[] content, string fileName, string? passPhrase = null)
    {
        using var form = new MultipartFormDataContent { { new ByteArrayContent(content), "fileContent", fileName } };
        if (passPhrase != null)
        {
            form.Add(new StringContent(passPhrase), "passPhrase");
        }
        return await client.PostAsync("api/certificates", form);
    }

    [Theory]
    [InlineData("pfx", true)]
    [InlineData("pem", true)]
    [InlineData("pem", false)]
    [InlineData("der", false)]
    public async Task Import_TakesPfxPemAndDer(string format, bool withKey)
    {
        var (certificate, keyPem) = MakeCertificate(authority: true);
        // PFX carries the key under the password pw. PEM puts the key block before the certificate
        // only when withKey is set. Every other format is sent as bare DER, which has no key.
        var content = format switch
        {
            "pfx" => certificate.Export(X509ContentType.Pfx, "pw"),
            "pem" => Encoding.ASCII.GetBytes((withKey ? keyPem + "\n" : "") + certificate.ExportCertificatePem()),
            _ => certificate.Export(X509ContentType.Cert),
        };

        var response = await ImportAsync(content, "ca." + format, format == "pfx" ? "pw" : null);

        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        var endpoint = (await response.Content.ReadFromJsonAsync<JsonObject>())!["chainEndpoint"]!;
        // The thumbprint must equal the local certificate's, and hasPrivateKey must match whether
        // the file carried a key.
        Assert.Equal((certificate.Thumbprint, withKey), (endpoint["thumbprint"]!.GetValue<string>(), endpoint["hasPrivateKey"]!.GetValue<bool>()));
        // Importing the same file again gives 409 Conflict, because that thumbprint is already in
        // the store.
        Assert.Equal(HttpStatusCode.Conflict, (await ImportAsync(content, "ca." + format, format == "pfx" ? "pw" : null)).StatusCode);
        await DeleteAsync(certificate.Thumbprint);
    }

    [Theory]
    [InlineData("wrong-password", "WrongPassword")]
    [InlineData("not-authority", "InvalidCertificateAuthority")]
    [InlineData("passphrase-without-key", "HasNoPrivateKey")]
    [InlineData("txt", "InvalidFileFormat")]
    public async Task Import_RefusesWithTheErrorOfItsCheck(string fault, string error)
    {
        // Only the not-authority case builds a certificate without the authority flag, so in every
        // other case only the fault under test can fail. The txt and not-authority cases both send
        // bare DER bytes, so the file name alone separates InvalidFileFormat from the authority
        // check.
        var (certificate, _) = MakeCertificate(authority: fault != "not-authority");
        var response = fault switch
        {
            "wrong-password" => await ImportAsync(certificate.Export(X509ContentType.Pfx, "pw"), "ca.p12", "other"),
            "passphrase-without-key" => await ImportAsync(certificate.Export(X509ContentType.Cert), "ca.cer", "pw"),
            "txt" => await ImportAsync(certificate.Export(X509ContentType.Cert), "ca.txt"),
            _ => await ImportAsync(certificate.Export(X509ContentType.Cert), "ca.der"),
        };

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // Each failed check reports under its own key in errors, and the theory asserts that key.
        Assert.NotNull((await response.Content.ReadFromJsonAsync<JsonObject>())!["errors"]![error]);
    }

    [Fact]
    public async Task TlsAndDot1XSettings_AreReadAndUpdatedWithTheirChecks()
    {
        var signing = await GenerateAsync("ec", "nist256", "Test CA signing");
        var verifying = await GenerateAsync("ec", "nist256", "Test CA verifying");

        var tls = await client.PutAsJsonAsync("api/settings/certificate/tls",
            new { commonNameSyntax = "fqdn", validDays = 365, ignoreCertificateValidation = true, defaultSigningThumbprint = signing, verificationThumbprint = new[] { verifying } });
        var dot1X = await client.PutAsJsonAsync("api/settings/certificate/dot1x",
            new { commonNameSyntax = "eapidentity", eapIdentityType = "custom", customEapIdentity = "cam", eapolVersion = 2, validDays = 90, defaultSigningThumbprint = signing });
        // Both PUTs answer 204 with no body. The read-backs below confirm what each stored.
        Assert.Equal((HttpStatusCode.NoContent, HttpStatusCode.NoContent), (tls.StatusCode, dot1X.StatusCode));

        var readTls = (await client.GetFromJsonAsync<JsonObject>("api/settings/certificate/tls"))!;
        Assert.Equal(("fqdn", 365, signing, verifying), (readTls["commonNameSyntax"]!.GetValue<string>(), readTls["validDays"]!.GetValue<int>(),
            readTls["defaultSigningThumbprint"]!.GetValue<string>(), readTls["verificationThumbprint"]![0]!.GetValue<string>()));
        var readDot1X = (await client.GetFromJsonAsync<JsonObject>("api/settings/certificate/dot1x"))!;
        Assert.Equal(("custom", "cam", 2), (readDot1X["eapIdentityType"]!.GetValue<string>(), readDot1X["customEapIdentity"]!.GetValue<string>(), readDot1X["eapolVersion"]!.GetValue<int>()));

        var unknown = await client.PutAsJsonAsync("api/settings/certificate/tls", new { commonNameSyntax = "ip", defaultSigningThumbprint = new string('0', 40) });
        Assert.Contains("MissingThumbprintError", await unknown.Content.ReadAsStringAsync());
        // The values dns as common-name syntax and x as identity type are refused. The keys are
        // sorted before comparing, so their order in the response does not matter. The exact
        // two-key match also shows that the empty customEapIdentity adds no error of its own.
        var invalid = await client.PutAsJsonAsync("api/settings/certificate/dot1x", new { commonNameSyntax = "dns", eapIdentityType = "x", customEapIdentity = "" });
        var errors = (await invalid.Content.ReadFromJsonAsync<JsonObject>())!["errors"]!.AsObject();
        Assert.Equal(["InvalidCommonNameSyntax", "InvalidEapIdentityType"], errors.Select(e => e.Key).Order());

        await DeleteAsync(signing);
        await DeleteAsync(verifying);
        // Deleting the signing authority clears it from the TLS settings, so
        // defaultSigningThumbprint reads back null or absent.
        Assert.Null((await client.GetFromJsonAsync<JsonObject>("api/settings/certificate/tls"))!["defaultSigningThumbprint"]);
    }

    [Fact]
    public async Task Start_MovesLegacyTlsAndDot1XKeyValuesIntoTheSettings()
    {
        // The TLS settings are written first so the restart can show which fields the legacy value
        // overrides and which survive.
        await client.PutAsJsonAsync("api/settings/certificate/tls", new { commonNameSyntax = "ip", validDays = 7 });
        // Legacy values are JSON strings holding numeric enum values. CommonNameSyntax 1 reads
        // back as fqdn and replaces the ip set above. validDays 7, which the legacy value lacks,
        // is kept.
        await client.PostAsJsonAsync("api/key-value", new { key = "HttpsSettings", value = "{\"IgnoreCertificateValidation\":true,\"CommonNameSyntax\":1}" });
        // In the 802.1X value, EapIdentityType 2 reads back as custom and CommonNameSyntax 2 as
        // eapidentity.
        await client.PostAsJsonAsync("api/key-value", new { key = "Dot1XSettings", value = "{\"EapolVersion\":2,\"EapIdentityType\":2,\"CustomEapIdentity\":\"legacy\",\"CommonNameSyntax\":2}" });

        // A second host on the same database file: Program's start runs again.
        using var restarted = factory.WithWebHostBuilder(_ => { });
        // The new host's client gets an https base address and the test auth header set by hand.
        var again = restarted.CreateClient(new() { BaseAddress = new Uri("https://localhost") });
        again.DefaultRequestHeaders.Add(TestAuthHandler.Header, "tester");

        var tls = (await again.GetFromJsonAsync<JsonObject>("api/settings/certificate/tls"))!;
        Assert.Equal((true, "fqdn", 7), (tls["ignoreCertificateValidation"]!.GetValue<bool>(), tls["commonNameSyntax"]!.GetValue<string>(), tls["validDays"]!.GetValue<int>()));
        var dot1X = (await again.GetFromJsonAsync<JsonObject>("api/settings/certificate/dot1x"))!;
        Assert.Equal(("custom", "legacy", "eapidentity"), (dot1X["eapIdentityType"]!.GetValue<string>(), dot1X["customEapIdentity"]!.GetValue<string>(), dot1X["commonNameSyntax"]!.GetValue<string>()));
        // The legacy key is gone after the move, so reading it gives 404. Only HttpsSettings is
        // checked here.
        Assert.Equal(HttpStatusCode.NotFound, (await again.GetAsync("api/key-value/HttpsSettings")).StatusCode);
    }

    [Fact]
    public async Task TimeZone_IsTheServersZoneSerialized()
    {
        var zone = await client.GetFromJsonAsync<string>("api/date-time/time-zone");
        // The endpoint returns the ToSerializedString form, so deserializing it gives back the
        // server's local zone id.
        Assert.Equal(TimeZoneInfo.Local.Id, TimeZoneInfo.FromSerializedString(zone!).Id);
    }

    [Fact]
    public async Task Job_UnknownIs404()
    {
        // A fresh GUID names no job, so both reading it and deleting it answer 404.
        var unknown = Guid.NewGuid();
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/jobs/devices/firmware/status/{unknown}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"api/jobs/devices/firmware/status/{unknown}")).StatusCode);
    }
}

/// <summary>Reads a job until none of its devices is queued or running (a 207 comes as soon as one failed).</summary>
public static class JobPoll
{
    /// <summary>
    /// Returns the last status and body once no result is Running or Queued, or once 60 seconds
    /// have passed. On timeout the unfinished body is returned rather than an exception, and the
    /// caller's assertions then fail. A 404 yields an empty body, which has no states, so the loop
    /// ends at once.
    /// </summary>
    public static async Task<(HttpStatusCode Status, JsonObject Body)> UntilDoneAsync(HttpClient client, string location)
    {
        const int seconds = 60;
        // The delay is the loop's increment, so the first read happens immediately and each later
        // read follows 200 ms after the one before.
        for (var end = DateTime.UtcNow.AddSeconds(seconds); ; await Task.Delay(200))
        {
            var response = await client.GetAsync(location);
            var body = response.StatusCode == HttpStatusCode.NotFound ? new JsonObject() : (await response.Content.ReadFromJsonAsync<JsonObject>())!;
            // Results and state are looked up in both camelCase and PascalCase, matching the two
            // casings the tests read from job bodies. A body without results counts as done.
            var states = (body["results"] ?? body["Results"])?.AsArray().Select(r => (r!["state"] ?? r["State"])!.GetValue<string>()) ?? [];
            if (!states.Any(s => s is "Running" or "Queued") || DateTime.UtcNow > end)
            {
                return (response.StatusCode, body);
            }
        }
    }
}
