/*
 * Manages TLS certificates on a network device by posting SOAP 1.2 envelopes to one fixed services
 * path. Each public method gets a client from the factory under the device client id, builds its
 * body with SoapRequests, resolves the path against the base URI in ConnectInfo and posts it.
 * Replies are read with LINQ to XML. Faults, error status codes and unreadable bodies are mostly
 * turned into DeviceCertificateException. The class keeps no state beyond the factory, so the
 * calls do not depend on each other.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Linq;
using System.Threading;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Certificate;

/// <summary>
///     Check the documentation for the VAPIX services, the VAPIX WSDL services description can be obtained on any Axis
///     network device using:
///     https://YOUR_DEVICE_IP>/vapix/services
///     There you can find details about the supplied SOAP services in great detail, making the development process
///     easier, as you can locate all service paths, parameters, and operations from one place.
///     For reference, there is also a central Axis "Web API Index" available here:
///     https://developer.axis.com/vapix/api_catalog/
///     Which provides API's sorted by common categories, such as Device Configuration, Events and Alarms, Media Streaming
///     and more
/// </summary>
public class CertificateOnvifClient(IHttpClientFactory httpClientFactory) : ICertificateOnvifClient
{
    /// <summary>
    /// The leading slash makes new Uri(base, path) replace any path in the base URI. For example, a
    /// base with port 8443 and path /a/b keeps its scheme, host and port, and its path becomes this
    /// one.
    /// </summary>
    private const string VapixEndpoint = "/vapix/services";

    /// <summary>
    /// Turns on TLS with the certificate stored under certificateIdentity. A success status returns
    /// without reading the body. A failure status reads the body and throws with the fault detail
    /// name or the status code.
    /// </summary>
    public async Task ActivateTlsAsync(ConnectInfo connectInfo, string certificateIdentity, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var soapEnvelope = new StringContent(SoapRequests.GetSetWebServerTlsConfiguration(certificateIdentity),
            Encoding.UTF8, "application/soap+xml");

        var url = new Uri(connectInfo.Uri, VapixEndpoint);

        var response = await httpClient.PostAsync(url, soapEnvelope, ct);

        if (!response.IsSuccessStatusCode)
        {
            var rawXml = await response.Content.ReadAsStringAsync(ct);

            throw new DeviceCertificateException(GetErrorMessage(rawXml, response.StatusCode));
        }
    }

    /// <summary>
    /// Returns the ID of the first certificate reported with Status true. It returns an empty
    /// string when no entry is active or when that entry has no ID.
    /// </summary>
    public async Task<string> GetActiveTlsCertificateAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var soapEnvelope = new StringContent(SoapRequests.GetGetCertificateStatus(), Encoding.UTF8,
            "application/soap+xml");

        var url = new Uri(connectInfo.Uri, VapixEndpoint);

        var response = await httpClient.PostAsync(url, soapEnvelope, ct);

        // A failure status here never reads the body, so the message carries only the status code.
        if (!response.IsSuccessStatusCode)
            throw new DeviceCertificateException($"Unknown error, got HTTP code: {response.StatusCode}");

        var rawXml = await response.Content.ReadAsStringAsync(ct);

        try
        {
            return ExtractCertificateIdentifier(rawXml);
        }
        catch (FormatException e)
        {
            // ExtractCertificateIdentifier reports bad XML as FormatException. Rewrapping it gives
            // callers the same exception type as the status check above.
            throw new DeviceCertificateException(e.Message);
        }
    }

    /// <summary>
    /// Sends one request per certificate, in the chain's enumeration order, all under the same
    /// identity. A SOAP fault stops the loop at that certificate, and uploads already accepted are
    /// not undone.
    /// </summary>
    public async Task UploadCaCertificatesAsync(
        ConnectInfo connectInfo,
        string identity,
        Domain.Certificate.CertificateAuthorityChain certificates,
        CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        foreach (var cert in certificates.Certificates)
        {
            // RawData is the DER encoding, so each Data element carries base64 DER.
            var soapEnvelope = new StringContent(
                SoapRequests.LoadCaCertificates(identity, Convert.ToBase64String(cert.RawData)), Encoding.UTF8,
                "application/soap+xml");

            var url = new Uri(connectInfo.Uri, VapixEndpoint);

            var response = await httpClient.PostAsync(url, soapEnvelope, ct);

            if (!response.IsSuccessStatusCode)
            {
                var rawXml = await response.Content.ReadAsStringAsync(ct);
                // If the body is not XML, an empty body included, ExtractFaultNode throws its own
                // DeviceCertificateException.
                var faultNode = ExtractFaultNode(rawXml);

                if (faultNode != null)
                {
                    throw new DeviceCertificateException(GetErrorMessage(faultNode));
                }
            }
        }
    }

    /// <summary>
    /// certificate and privateKey are placed into the envelope exactly as passed, so callers supply
    /// them already encoded. Errors are handled as in UploadCaCertificatesAsync.
    /// </summary>
    public async Task UploadCertificateWithPrivateKeyAsync(ConnectInfo connectInfo, string identity, string certificate,
        string privateKey, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var soapEnvelope = new StringContent(
            SoapRequests.LoadCertificateWithPrivateKey(identity, certificate, privateKey),
            Encoding.UTF8, "application/soap+xml");

        var url = new Uri(connectInfo.Uri, VapixEndpoint);

        var response = await httpClient.PostAsync(url, soapEnvelope, ct);

        if (!response.IsSuccessStatusCode)
        {
            var rawXml = await response.Content.ReadAsStringAsync(ct);
            var faultNode = ExtractFaultNode(rawXml);

            if (faultNode != null)
            {
                throw new DeviceCertificateException(GetErrorMessage(faultNode));
            }
        }
    }

    /// <summary>
    /// The device generates the certificate and stores it under identity. notBefore and notAfter
    /// pass through as strings, so their format is up to the caller.
    /// </summary>
    public async Task<X509Certificate2> CreateSelfSignedCertificateAsync(ConnectInfo connectInfo,
        string identity,
        string commonName,
        string notBefore, string notAfter, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var soapEnvelope = new StringContent(
            SoapRequests.CreateCertificate2(identity, commonName, notBefore, notAfter),
            Encoding.UTF8, "application/soap+xml");

        var url = new Uri(connectInfo.Uri, VapixEndpoint);

        var response = await httpClient.PostAsync(url, soapEnvelope, ct);

        // The body is read before the status check because both the error branch and the success
        // branch need it.
        var rawXml = await response.Content.ReadAsStringAsync(ct);

        if (!response.IsSuccessStatusCode)
        {
            throw new DeviceCertificateException(GetErrorMessage(rawXml, response.StatusCode));
        }

        var xDoc = XDocument.Parse(rawXml);

        // Matching on LocalName ignores namespace and prefix. Only the first
        // CreateCertificate2Response and its first direct Certificate child are used, and a
        // missing element at either step gives null.
        var tlsCertificateDataXml = xDoc.Descendants()
            .FirstOrDefault(x => x.Name.LocalName == "CreateCertificate2Response")?
            .Elements()
            .FirstOrDefault(x => x.Name.LocalName == "Certificate")?
            .Value;

        if (tlsCertificateDataXml != null)
        {
            var certificateBytes = Convert.FromBase64String(tlsCertificateDataXml);
            // Only certificate bytes are loaded, so the returned object has no private key
            // attached.
            var certificate = X509CertificateLoader.LoadCertificate(certificateBytes);
            return certificate;
        }

        throw new DeviceCertificateException("Unknown error when extracting certificate from XML response");
    }

    public async Task DeleteCertificateAsync(ConnectInfo connectInfo, string identity, CancellationToken ct)
    {
        using var httpClient = httpClientFactory.CreateClient(HttpClientIds.Device);

        var soapEnvelope = new StringContent(SoapRequests.DeleteCertificate(identity), Encoding.UTF8,
            "application/soap+xml");

        var url = new Uri(connectInfo.Uri, VapixEndpoint);

        var response = await httpClient.PostAsync(url, soapEnvelope, ct);

        if (!response.IsSuccessStatusCode)
        {
            var rawXml = await response.Content.ReadAsStringAsync(ct);
            var faultNode = ExtractFaultNode(rawXml);

            if (faultNode != null)
            {
                throw new DeviceCertificateException(GetErrorMessage(faultNode));
            }
        }
    }

    /// <summary>
    /// Trims the body and drops one leading '-', so "- &lt;Envelope/&gt;" parses as
    /// "&lt;Envelope/&gt;". A Fault/Detail with child elements yields the first child's local name;
    /// for example, &lt;x:NotFound/&gt; gives "XML response contains fault, see: NotFound". No
    /// Fault, no Detail or an empty Detail falls back to the status code. Parse errors return a
    /// message instead of throwing.
    /// </summary>
    private static string GetErrorMessage(string responseXml, System.Net.HttpStatusCode statusCode)
    {
        try
        {
            responseXml = responseXml.Trim();
            if (responseXml.StartsWith('-'))
            {
                responseXml = responseXml.Substring(1).Trim();
            }

            var xDoc = XDocument.Parse(responseXml);

            if (xDoc.Root == null)
            {
                return "could not parse XML response, root is missing";
            }

            //first assume XML response message - fault node
            var faultEntry = xDoc.Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "Fault")?
                .Elements()
                .FirstOrDefault(x => x.Name.LocalName == "Detail");

            if (faultEntry is { HasElements: true })
            {
                var element = faultEntry.Elements().First().Name.LocalName;
                return "XML response contains fault, see: " + element;
            }
        }
        catch (System.Xml.XmlException e)
        {
            return "error when parsing XML response, see details: " + e.Message;
        }

        return $"Unknown error, got HTTP code: {statusCode}";
    }

    /// <summary>
    /// Returns the first element named Fault anywhere in the body, or null if there is none. An
    /// empty or non-XML body throws rather than returning null.
    /// </summary>
    private static XElement? ExtractFaultNode(string responseXml)
    {
        try
        {
            var xDoc = XDocument.Parse(responseXml);

            return xDoc.Descendants()
                .FirstOrDefault(x => x.Name.LocalName == "Fault");
        }
        catch (System.Xml.XmlException ex)
        {
            throw new DeviceCertificateException("error when parsing XML response, see details: " + ex.Message);
        }
    }

    /// <summary>
    /// Value joins all text under Detail into one string. Without a Detail element, the message
    /// ends right after "see details: ".
    /// </summary>
    private static string GetErrorMessage(XElement faultNode)
    {
        try
        {
            var faultEntry = faultNode
                .Elements()
                .FirstOrDefault(x => x.Name.LocalName == "Detail");

            var value = faultEntry?.Value;
            return "XML response contains an error, see details: " + value;
        }
        catch (System.Xml.XmlException e)
        {
            return "error when parsing XML response, see details: " + e.Message;
        }
    }

    /// <summary>
    /// Unlike the other parsers here, this one matches full namespaces. CertificateStatus must be
    /// in the device namespace and its children in the schema namespace; otherwise entries are
    /// skipped or read as null.
    /// </summary>
    private static string ExtractCertificateIdentifier(string responseXml)
    {
        try
        {
            var doc = XDocument.Parse(responseXml);
            var ns = XNamespace.Get("http://www.onvif.org/ver10/device/wsdl");

            // The Select is lazy and runs inside the foreach in document order, so the first
            // active entry wins.
            var identifiers = doc
                .Descendants(ns + "CertificateStatus")
                .Select(cert =>
                {
                    var ns2 = XNamespace.Get("http://www.onvif.org/ver10/schema");
                    var id = cert.Element(ns2 + "CertificateID")?.Value;
                    var status = cert.Element(ns2 + "Status")?.Value;
                    return new { Id = id, Status = status };
                });

            foreach (var cert in identifiers)
            {
                // The comparison is exact and case-sensitive.
                if (cert.Status == "true")
                {
                    return cert.Id ?? string.Empty;
                }
            }

            return string.Empty;
        }
        catch (System.Xml.XmlException e)
        {
            // GetActiveTlsCertificateAsync catches this FormatException and maps it to
            // DeviceCertificateException.
            throw new FormatException("could not parse XML, see details: " + e.Message);
        }
    }
}
