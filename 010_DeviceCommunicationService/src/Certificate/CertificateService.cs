/*
 * Wraps a device's certificate REST API. Each public method builds a JSON body (the CA list call
 * sends none), sends it through the injected IDeviceCommunicator to a fixed path, and turns the
 * HTTP status, reason phrase and success flag into a response-info object. An identity that goes
 * into a URL path is URL-encoded first; an identity in a body is sent unchanged as "alias".
 * Response bodies are parsed only for the CSR and CA-list calls, and only on a success status. The
 * 802.1X trust call also requires the body's JSON "status" to be "success". The class keeps no
 * state between calls beyond the communicator, so it imposes no call order.
 */
using DeviceCommunication.DeviceInteraction;
using System.Net;
using DeviceCommunication.Service.Certificate.RequestResponse;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace DeviceCommunication.Service.Certificate;

public class CertificateService(IDeviceCommunicator deviceCommunicator)
    : ICertificateService
{
    /// <summary>
    /// HasSuccessStatus compares the body's "status" field against this value; only the 802.1X call
    /// checks it.
    /// </summary>
    private const string RestSuccessStatus = "success";

    /// <summary>
    /// The validity dates are sent as Unix seconds, so their offset does not matter: 00:01:00+00:00
    /// and 02:01:00+02:00 on 1970-01-01 both give 60. The response body is ignored.
    /// </summary>
    public async Task<CreateCertificateResponseInfo> CreateCertificateAsync(DeviceConnectInfo deviceConnectInfo, string subjectName, 
        string identity, DateTimeOffset notBefore, DateTimeOffset notAfter,
        CancellationToken ct)
    {
        const string query = "/config/rest/cert/v1/create_certificate";
        
        // The identity becomes the "alias" field. The parameters arrive as subject then identity,
        // the reverse of GetCsrAsync.
        var requestInfo = new CreateCertificateRequest(
            new CreateCertificateData(identity, subjectName, 
            notBefore.ToUnixTimeSeconds(), notAfter.ToUnixTimeSeconds()));
        
        // Create a HTTP POST request 
        var response = await deviceCommunicator.PostAsync(deviceConnectInfo, query, 
            JsonContent.Create(requestInfo), ct);
        
        return new CreateCertificateResponseInfo(
            response.HttpResponseMessage.StatusCode, 
            response.HttpResponseMessage.ReasonPhrase, 
            response.HttpResponseMessage.IsSuccessStatusCode);
    }

    public async Task<CreateCsrResponseInfo> GetCsrAsync(DeviceConnectInfo deviceConnectInfo, string identity, 
        string subjectName, CancellationToken ct)
    {
        // Encoding keeps the identity inside one path segment: "my cert/1" becomes "my+cert%2F1".
        var encodedIdentity = EncodeIdentity(identity);
        var query = "/config/rest/cert/v1" + $"/certificates/{encodedIdentity}/get_csr";
        
        var requestInfo = new CreateCsrRequest(new CreateCsrData(subjectName));
        
        // Create a HTTP POST request to get the CSR
        var getCsrResponse = await deviceCommunicator.PostAsync(deviceConnectInfo, query, JsonContent.Create(requestInfo), ct);
        
        // The body of a failed call is not read: it need not be JSON (a 401 has none).
        var responseBody = getCsrResponse.HttpResponseMessage.IsSuccessStatusCode
            ? JsonSerializer.Deserialize<CreateCsrResponse>(getCsrResponse.Body)
            : null;
        
        // Csr64Encoded is null when the status is not successful, because the body is then never
        // deserialized.
        return new CreateCsrResponseInfo(
            getCsrResponse.HttpResponseMessage.StatusCode, 
            getCsrResponse.HttpResponseMessage.ReasonPhrase, 
            getCsrResponse.HttpResponseMessage.IsSuccessStatusCode,
            responseBody?.Data);
    }

    /// <summary>
    /// The identity travels only in the encoded path, and the body carries only the certificate.
    /// </summary>
    public async Task<UploadResponseInfo> UploadCertificateAsync(DeviceConnectInfo deviceConnectInfo, string encodedCertificate, 
        string identity, CancellationToken ct)
    {
        var encodedIdentity = EncodeIdentity(identity);
        var query = "/config/rest/cert/v1" + $"/certificates/{encodedIdentity}";
        
        var requestInfo = new UploadCertificateRequest(new UploadCertificateData(encodedCertificate));
        
        // Create a HTTP PATCH request to upload the certificate.
        var response = await deviceCommunicator.PatchAsync(deviceConnectInfo, query, JsonContent.Create(requestInfo), ct); 

        return new UploadResponseInfo(
            response.HttpResponseMessage.StatusCode,
            response.HttpResponseMessage.ReasonPhrase, 
            response.HttpResponseMessage.IsSuccessStatusCode);
    }

    /// <summary>
    /// The alias and certificate both go in the body, so the identity is not URL-encoded here.
    /// </summary>
    public async Task<UploadResponseInfo> UploadCaAsync(DeviceConnectInfo deviceConnectInfo, string encodedCa, 
        string identity, CancellationToken ct)
    {
        var request = new UploadCaRequest(new UploadCaData(identity, encodedCa));
        const string query = "/config/rest/cert/v1/ca_certificates";
        
        // Create a HTTP POST request to upload the CA.
        var uploadResponse = await deviceCommunicator.PostAsync(deviceConnectInfo, query, 
            JsonContent.Create(request), ct);
        
        // On failure the raw response content is appended to the reason, for example "Bad Request
        // - {...}". This gives callers the device's own error text.
        var responseMessage = uploadResponse.HttpResponseMessage.IsSuccessStatusCode
            ? uploadResponse.HttpResponseMessage.ReasonPhrase
            : $"{uploadResponse.HttpResponseMessage.ReasonPhrase} - {await uploadResponse.HttpResponseMessage.Content.ReadAsStringAsync()}";
        
        return new UploadResponseInfo(
            uploadResponse.HttpResponseMessage.StatusCode,
            responseMessage,
            uploadResponse.HttpResponseMessage.IsSuccessStatusCode);
    }

    /// <summary>
    /// The certificate and private key go together in one POST body under the alias.
    /// </summary>
    public async Task<UploadResponseInfo> UploadCertificateWithPrivateKeyAsync
        (DeviceConnectInfo deviceConnectInfo, string encodedCertificate, string identity, 
            string encodedPrivateKey, CancellationToken ct)
    {
        const string query = "/config/rest/cert/v1/certificates";
        
        var requestInfo = new UploadCertificateWithPrivateKeyRequest(
            new UploadCertificateWithPrivateKeyData(identity, encodedCertificate, encodedPrivateKey));
        
        var response = await deviceCommunicator.PostAsync(deviceConnectInfo, query, JsonContent.Create(requestInfo), ct);

        return new UploadResponseInfo(
            response.HttpResponseMessage.StatusCode,
            response.HttpResponseMessage.ReasonPhrase,
            response.HttpResponseMessage.IsSuccessStatusCode);
    }

    /// <summary>
    /// Only the aliases are returned, and the certificate strings are dropped. A failed status or a
    /// missing "data" array gives an empty list rather than null.
    /// </summary>
    public async Task<CaIdentityResponseInfo> GetCaIdentitiesAsync(DeviceConnectInfo deviceConnectInfo,
        CancellationToken ct)
    {
        const string query = "/config/rest/cert/v1/ca_certificates";

        var deviceResponse = await deviceCommunicator.GetAsync(deviceConnectInfo, query, ct);
        var response = deviceResponse.HttpResponseMessage.IsSuccessStatusCode
            ? JsonSerializer.Deserialize<GetCaIdentitiesResponse>(deviceResponse.Body)
            : null;
        return new CaIdentityResponseInfo(
            deviceResponse.HttpResponseMessage.StatusCode,
            deviceResponse.HttpResponseMessage.ReasonPhrase,
            deviceResponse.HttpResponseMessage.IsSuccessStatusCode,
            response?.Data?.Select(d => d.Alias).ToList() ?? []);
    }

    public async Task<UploadResponseInfo> SetDot1XTrustedCaCertificatesAsync(DeviceConnectInfo deviceConnectInfo,
        IReadOnlyList<string> caCertificateIdentities, CancellationToken ct)
    {
        // An anonymous object is used, and its property names are serialized as written:
        // {"data":{"trusted_ca_aliases":[...]}}.
        var request = new { data = new { trusted_ca_aliases = caCertificateIdentities } };

        var response = await deviceCommunicator.PatchAsync(deviceConnectInfo, "/config/rest/network-settings/v2/wired/auth/configs/eapTls",
            JsonContent.Create(request), ct);

        var httpResponse = response.HttpResponseMessage;
        // A null body becomes an empty string, which JSON parsing rejects, so the call then counts
        // as failed.
        var responseBody = response.Body != null ? Encoding.UTF8.GetString(response.Body) : string.Empty;
        // A 2xx status alone is not enough. For example, a 200 with {"status":"error"} is reported
        // invalid with the reason "OK - {"status":"error"}".
        var hasValidBody = httpResponse.IsSuccessStatusCode && HasSuccessStatus(responseBody);
        var reason = hasValidBody ? httpResponse.ReasonPhrase : $"{httpResponse.ReasonPhrase} - {responseBody}";

        return new UploadResponseInfo(httpResponse.StatusCode, reason, hasValidBody);
    }

    /// <summary>
    /// Returns false when the body is not valid JSON or has no matching "status" property.
    /// </summary>
    private static bool HasSuccessStatus(string responseBody)
    {
        try
        {
            using var jsonDocument = JsonDocument.Parse(responseBody);
            var root = jsonDocument.RootElement;
            return root.TryGetProperty("status", out var statusElement) && statusElement.GetString() == RestSuccessStatus;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static string EncodeIdentity(string identity)
    {
        return WebUtility.UrlEncode(identity);
    }
}
