/*
 * Builds SOAP 1.2 envelopes that change certificate settings on a device: the web server TLS
 * configuration, which uses one certificate, and an 802.1X EAP-TLS configuration. Both public
 * methods follow the same path. They build the XML with the caller's identities escaped, post it
 * as application/soap+xml to the single services endpoint through the injected communicator, and
 * turn the HTTP reply into a response info with status, reason and validity flag. Failure text
 * comes from GetErrorMessage, which reports the element name found inside a SOAP fault's Detail.
 * The communicator is the only shared state, and the methods need no call order.
 */
namespace DeviceCommunication.Service.Certificate;

using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Security;
using System.Collections.Generic;
using DeviceInteraction;

using Axis.Core.Logging;

public class CertificateSoapService : ICertificateSoapService
{
    /// <summary>
    /// Every request goes through this communicator, which returns both the raw HTTP message and an
    /// optional body byte array.
    /// </summary>
    private readonly IDeviceCommunicator deviceCommunicator;
    /// <summary>
    /// Both operations post to this same path, so the SOAP body alone decides which operation the
    /// device runs.
    /// </summary>
    private const string VapixEndpoint = "/vapix/services";
    /// <summary>
    /// Every 802.1X request names this fixed configuration token.
    /// </summary>
    private const string Dot1XConfigurationToken = "EAPTLS_WIRED";
    /// <summary>
    /// Written into the EAPMethod element; EAP type 13 is EAP-TLS, which fits the client
    /// certificate sent in TLSConfiguration.
    /// </summary>
    private const int EapTlsMethod = 13;
    /// <summary>
    /// Success is judged by a plain substring search for this name in the reply text, not by
    /// parsing the XML.
    /// </summary>
    private const string SetDot1XConfigurationResponseElement = "SetDot1XConfigurationResponse";

    public CertificateSoapService(IDeviceCommunicator deviceCommunicator) =>
        this.deviceCommunicator = deviceCommunicator;

    /// <summary>
    /// On a 2xx reply the result is valid and carries the HTTP reason phrase. Otherwise a warning
    /// is logged and the result is invalid, with the reason taken from the reply content, except
    /// for the 406 cases handled first.
    /// </summary>
    public async Task<CreateCertificateResponseInfo> SetHttpsStatusAsync(DeviceConnectInfo deviceConnectInfo,
        string certificateIdentity, CancellationToken ct)
    {
        // The content is disposed at method exit, after the post has completed.
        using var content =
            new StringContent(GetSetWebServerTlsConfiguration(certificateIdentity), Encoding.UTF8,
                "application/soap+xml");
        var response =
            await deviceCommunicator.PostXmlContentAsync(deviceConnectInfo, VapixEndpoint, content, ct);

        if (!response.HttpResponseMessage.IsSuccessStatusCode)
        {
            Log.Warn($"Failed to renew https, status code: {response.HttpResponseMessage.StatusCode}");
            if (response.HttpResponseMessage.StatusCode == HttpStatusCode.NotAcceptable)
            {
                // A 406 with a body that is present but empty is reported as success, with status
                // OK rather than 406 and an empty reason.
                if (response.Body != null && response.Body.Length == 0)
                {
                    return new CreateCertificateResponseInfo(HttpStatusCode.OK, string.Empty, true);
                }

                // For a 406 this returns before the content read below, which needs Content.
                if (response.Body == null || response.HttpResponseMessage.Content == null)
                {
                    return new CreateCertificateResponseInfo(response.HttpResponseMessage.StatusCode,
                        "Certificate could not be verified", false);
                }
            }

            // Reads Content, not Body. For example, a fault whose Detail holds an element named
            // InvalidCert gives "XML response contains fault, see: InvalidCert".
            var reasonPhrase = GetErrorMessage(
                await response.HttpResponseMessage.Content.ReadAsStringAsync(), response.HttpResponseMessage.StatusCode);
            return new CreateCertificateResponseInfo(response.HttpResponseMessage.StatusCode, reasonPhrase,
                false);
        }

        // Only reached on a 2xx status, so the validity flag here is always true.
        return new CreateCertificateResponseInfo(response.HttpResponseMessage.StatusCode,
            response.HttpResponseMessage.ReasonPhrase, response.HttpResponseMessage.IsSuccessStatusCode);
    }

    /// <summary>
    /// Valid only when the status is 2xx and the reply text contains SetDot1XConfigurationResponse.
    /// So a 200 carrying a SOAP fault is still invalid, and its reason is taken from the fault.
    /// </summary>
    public async Task<UploadResponseInfo> SetDot1XConfigurationAsync(DeviceConnectInfo deviceConnectInfo,
        string eapIdentity,
        IReadOnlyList<string> caCertificateIdentities, string clientCertificateIdentity, CancellationToken ct)
    {
        using var content = new StringContent(
            GetSetDot1XConfiguration(eapIdentity, caCertificateIdentities, clientCertificateIdentity),
            Encoding.UTF8, "application/soap+xml");
        var response = await deviceCommunicator.PostXmlContentAsync(deviceConnectInfo, VapixEndpoint, content, ct);

        var httpResponse = response.HttpResponseMessage;
        // Prefers the already-read body bytes over the HTTP content.
        var responseText = await ReadResponseTextAsync(response);
        var isValid = httpResponse.IsSuccessStatusCode &&
                      responseText.Contains(SetDot1XConfigurationResponseElement);
        // The XML is not parsed when the call succeeded or the reply text is blank; the HTTP
        // reason phrase is used instead.
        var reasonPhrase = isValid || string.IsNullOrWhiteSpace(responseText)
            ? httpResponse.ReasonPhrase
            : GetErrorMessage(responseText, httpResponse.StatusCode);

        return new UploadResponseInfo(httpResponse.StatusCode, reasonPhrase, isValid);
    }

    /// <summary>
    /// Decodes Body as UTF-8 when present, and an empty array gives an empty string. Otherwise it
    /// reads the HTTP content, or returns an empty string when there is none.
    /// </summary>
    private static async Task<string> ReadResponseTextAsync(DeviceResponse response)
    {
        if (response.Body != null)
        {
            return Encoding.UTF8.GetString(response.Body);
        }

        return response.HttpResponseMessage.Content != null
            ? await response.HttpResponseMessage.Content.ReadAsStringAsync()
            : string.Empty;
    }

    /// <summary>
    /// Trims the text and strips one leading '-' before parsing. It finds the first element
    /// anywhere whose local name is Fault, ignoring namespaces, and takes its direct Detail child.
    /// When that child has elements, the result is the local name of the first one. Well-formed XML
    /// with no such fault falls through to the status text, where the enum prints by name, e.g.
    /// "Unknown error, got HTTP code: InternalServerError".
    /// </summary>
    private static string GetErrorMessage(string responseXml, HttpStatusCode statusCode)
    {
        try
        {
            responseXml = responseXml.Trim();
            if (responseXml.StartsWith("-"))
            {
                responseXml = responseXml.Substring(1).Trim();
            }

            var doc = XDocument.Parse(responseXml);
            if (doc.Root == null)
            {
                return "could not parse XML response, root is missing";
            }

            var fault = doc.Descendants().FirstOrDefault(x => x.Name.LocalName == "Fault");
            if (fault != null && fault.Elements()
                    .FirstOrDefault(x => x.Name.LocalName == "Detail") is { HasElements: true } detail)
            {
                var faultCode = detail.Elements().First().Name.LocalName;
                return "XML response contains fault, see: " + faultCode;
            }
        }
        catch (XmlException e)
        {
            // Only XML parse errors become text here; any other exception reaches the caller.
            return "error when parsing XML response, see details: " + e.Message;
        }

        return $"Unknown error, got HTTP code: {statusCode}";
    }

    /// <summary>
    /// The request turns TLS on, sets the Admin, Operator and Viewer policies to Https, lists six
    /// fixed ECDHE AEAD ciphers and names one certificate, with empty CA and trusted lists.
    /// SecurityElement.Escape turns characters such as &amp; and &lt; into entities, so "a&amp;b"
    /// is sent as "a&amp;amp;b".
    /// </summary>
    private static string GetSetWebServerTlsConfiguration(string identity)
    {
        var escapedIdentity = SecurityElement.Escape(identity);

        return $@"
				<SOAP-ENV:Envelope
					xmlns:wsdl=""http://schemas.xmlsoap.org/wsdl/""
					xmlns:aweb=""http://www.axis.com/vapix/ws/webserver""
					xmlns:acert=""http://www.axis.com/vapix/ws/cert""
					xmlns:xs=""http://www.w3.org/2001/XMLSchema""
					xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
					xmlns:xsd=""http://www.w3.org/2001/XMLSchema""
					xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope"">
					<SOAP-ENV:Body>
						<aweb:SetWebServerTlsConfiguration xmlns=""http://www.axis.com/vapix/ws/webserver"">
							<Configuration>
								<Tls>true</Tls>
								<aweb:ConnectionPolicies>
									<aweb:Admin>Https</aweb:Admin>
									<aweb:Operator>Https</aweb:Operator>
									<aweb:Viewer>Https</aweb:Viewer>
								</aweb:ConnectionPolicies>
								<aweb:Ciphers>
									<acert:Cipher>ECDHE-ECDSA-AES128-GCM-SHA256</acert:Cipher>
									<acert:Cipher>ECDHE-RSA-AES128-GCM-SHA256</acert:Cipher>
									<acert:Cipher>ECDHE-ECDSA-AES256-GCM-SHA384</acert:Cipher>
									<acert:Cipher>ECDHE-RSA-AES256-GCM-SHA384</acert:Cipher>
									<acert:Cipher>ECDHE-ECDSA-CHACHA20-POLY1305</acert:Cipher>
									<acert:Cipher>ECDHE-RSA-CHACHA20-POLY1305</acert:Cipher>
								</aweb:Ciphers>
								<aweb:CertificateSet>
									<acert:Certificates>
										<acert:Id>{escapedIdentity}</acert:Id>
									</acert:Certificates>
									<acert:CACertificates />
									<acert:TrustedCertificates />
								</aweb:CertificateSet>
							</Configuration>
						</aweb:SetWebServerTlsConfiguration>
					</SOAP-ENV:Body>
				</SOAP-ENV:Envelope>";
    }

    /// <summary>
    /// Emits one CACertificateID element per CA identity, in list order, between EAPMethod and
    /// EAPMethodConfiguration; an empty list emits none. Each identity is escaped the same way as
    /// the EAP and client certificate identities.
    /// </summary>
    private static string GetSetDot1XConfiguration(string eapIdentity,
        IReadOnlyList<string> caCertificateIdentities, string clientCertificateIdentity)
    {
        var caCertificateElements = new StringBuilder();
        foreach (var caCertificateIdentity in caCertificateIdentities)
        {
            caCertificateElements.Append("<tt:CACertificateID>")
                .Append(SecurityElement.Escape(caCertificateIdentity))
                .Append("</tt:CACertificateID>");
        }

        var escapedEapIdentity = SecurityElement.Escape(eapIdentity);
        var escapedClientCertificateIdentity = SecurityElement.Escape(clientCertificateIdentity);

        return $@"
				<SOAP-ENV:Envelope
					xmlns:SOAP-ENV=""http://www.w3.org/2003/05/soap-envelope""
					xmlns:tds=""http://www.onvif.org/ver10/device/wsdl""
					xmlns:tt=""http://www.onvif.org/ver10/schema"">
					<SOAP-ENV:Body>
						<tds:SetDot1XConfiguration>
							<tds:Dot1XConfiguration>
								<tt:Dot1XConfigurationToken>{Dot1XConfigurationToken}</tt:Dot1XConfigurationToken>
								<tt:Identity>{escapedEapIdentity}</tt:Identity>
								<tt:EAPMethod>{EapTlsMethod}</tt:EAPMethod>
								{caCertificateElements}
								<tt:EAPMethodConfiguration>
									<tt:TLSConfiguration>
										<tt:CertificateID>{escapedClientCertificateIdentity}</tt:CertificateID>
									</tt:TLSConfiguration>
								</tt:EAPMethodConfiguration>
							</tds:Dot1XConfiguration>
						</tds:SetDot1XConfiguration>
					</SOAP-ENV:Body>
				</SOAP-ENV:Envelope>";
    }
}
