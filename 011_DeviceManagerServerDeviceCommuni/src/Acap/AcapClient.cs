/*
 * Talks to a device's applications CGI endpoints over HTTP. Support is judged from a parameter
 * read, installed ACAPs are parsed from the XML list reply into domain objects via AcapBuilder, a
 * package is uploaded as multipart form data, and one is removed by name. Every request uses the
 * named device HttpClient and resolves its path against ConnectInfo.Uri. Upload and uninstall
 * replies are plain text: TryParseErrorCode finds a numeric code, whose absence means success, and
 * each call maps that code to its own result enum. Listing failures are thrown instead, as
 * DeviceCommunicationException or MalformedResponseException.
 */
using System.Net;
using System.Xml;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.Domain.Acap;
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.DeviceCommunication.Service.Acap;

public class AcapClient(
    IHttpClientFactory httpClientFactory,
    IParamCgiClient cgiClient,
    ILogger<AcapClient> logger)  
    : IAcapClient
{
    private readonly IHttpClientFactory _httpClientFactory = httpClientFactory;
    private readonly IParamCgiClient _cgiClient = cgiClient;
    private readonly ILogger<AcapClient> _logger = logger;
    /// <summary>
    /// A relative URI starting with a slash replaces the whole path of the base URI when combined,
    /// so any path on ConnectInfo.Uri is dropped.
    /// </summary>
    private static readonly Uri RelativeListUri = new("/axis-cgi/applications/list.cgi", UriKind.Relative);
    private static readonly Uri RelativeInstallUri = new("/axis-cgi/applications/upload.cgi", UriKind.Relative);
    /// <summary>
    /// Kept as strings for UriBuilder so the package name can be escaped into the query.
    /// </summary>
    private const string UninstallPath = "/axis-cgi/applications/control.cgi";
    private const string UninstallQuery = "action=remove&package=";

    public async Task<bool> IsAcapListSupportedAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        // Version compares parts as integers, so a device reporting 1.3 is below 1.20 because its
        // minor part 3 is less than 20.
        var minimumEmbeddedDevVersion = Version.Parse("1.20");

        var embeddedDevVersionParams = (await _cgiClient.GetParametersAsync(
            connectInfo,
            new DeviceParameterGroupLabel(ParamLabel.EmbeddedDevelopmentVersion),
            ct)).ToList();

        // Only the first returned parameter is checked; a value Version cannot parse counts as
        // unsupported rather than throwing.
        if (embeddedDevVersionParams.Count == 0) return false;
        return Version.TryParse(embeddedDevVersionParams.First().Value, out var version)
               && version >= minimumEmbeddedDevVersion;
    }

    public async Task<IEnumerable<Domain.Acap.Acap>> GetInstalledAcapAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);

        var acapInfoUrl = new Uri(connectInfo.Uri, RelativeListUri);

        var response = await httpClient.PostAsync(acapInfoUrl, null, ct);

        if (!response.IsSuccessStatusCode)
        {
            // When the error code constructor rejects the status with ArgumentOutOfRangeException,
            // BadRequest is used so the caller still gets a DeviceCommunicationException.
            DeviceCommunicationErrorCode errorCode;
            try
            {
                errorCode = new DeviceCommunicationErrorCode(response.StatusCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                errorCode = new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest);
            }

            throw new DeviceCommunicationException(errorCode);
        }

        var content = await response.Content.ReadAsStringAsync(ct);

        XmlDocument xml = new XmlDocument();
        // Content that is not XML throws XmlException from here, which is not wrapped.
        xml.LoadXml(content);

        // A reply with no application elements gives an empty node list and therefore an empty
        // result.
        XmlNodeList? applicationNodes = xml.SelectNodes("/reply/application");

        var installedAcaps = new List<Domain.Acap.Acap>();

        if (applicationNodes == null)
        {
            _logger.LogMalformedAcapData(connectInfo);
            throw new MalformedResponseException("Missing reply nodes in response.");
        }

        for (var i = 0; i < applicationNodes.Count; i++)
        {
            var node = applicationNodes.Item(i);
            if (node?.Attributes == null)
            {
                _logger.LogMalformedAcapData(connectInfo);
                throw new MalformedResponseException("Missing attributes in application node.");
            }

            AcapBuilder builder = new AcapBuilder();

            // Attribute names match case-insensitively; unknown attributes are ignored, and a
            // repeated one overwrites the earlier value.
            for (var j = 0; j < node.Attributes.Count; j++)
            {
                var attribute = node.Attributes[j];

                if (attribute.Name.Equals("name", StringComparison.OrdinalIgnoreCase))
                    builder = builder.WithName(attribute.Value);
                if (attribute.Name.Equals("niceName", StringComparison.OrdinalIgnoreCase))
                    builder = builder.WithNiceName(attribute.Value);
                if (attribute.Name.Equals("configurationPage", StringComparison.OrdinalIgnoreCase))
                    builder = builder.WithConfigLink(attribute.Value);
                if (attribute.Name.Equals("version", StringComparison.OrdinalIgnoreCase))
                    builder = builder.WithVersion(attribute.Value);
            }

            // A node missing name, niceName or version is logged and rethrown as
            // MalformedResponseException with the builder's message, so one bad node fails the
            // whole list.
            try
            {
                installedAcaps.Add(builder.Build());
            }
            catch (ArgumentException e)
            {
                _logger.LogMalformedAcapData(connectInfo);
                throw new MalformedResponseException(e.Message);
            }
        }

        return installedAcaps;
    }

    public async Task<UploadResult> UploadAcapAsync(ConnectInfo connectInfo, FileInfo acapFile, CancellationToken ct)
    {
        var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);

        var uploadUrl = new Uri(connectInfo.Uri, RelativeInstallUri);

        // The stream stays open until the method returns, after the response has been received.
        await using var fileStream = File.OpenRead(acapFile.FullName);
        // Reads the file in 10 MiB chunks: 10 * 1024 * 1024 = 10,485,760 bytes.
        var fileContent = new StreamContent(fileStream, 10 * 1024 * 1024);
        fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
        // Name and file name are written with explicit quotes into the Content-Disposition header
        // of the file part.
        fileContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data")
        {
            Name = "\"file\"",
            FileName = $"\"{acapFile.Name}\""
        };

        var boundary = "--AdmBoundary";
        var form = new MultipartFormDataContent(boundary)
        {
            fileContent
        };

        // A non-success HTTP status is reported as NotCompatible, whatever the status was.
        var response = await httpClient.PostAsync(uploadUrl, form, ct);

        if (!response.IsSuccessStatusCode)
        {
            return UploadResult.NotCompatible;
        }

        string stringContent = await response.Content.ReadAsStringAsync(ct);

        // A body without any digit is taken as success.
        if (!TryParseErrorCode(stringContent, out int errorCode))
        {
            return UploadResult.Ok;
        }

        // Several device codes share a result: 10, 13 and 14 all give NotCompatible, and 15 and 29
        // give UnknownError. Any code not listed throws DeviceCommunicationException with
        // InternalServerError instead of returning.
        return errorCode switch
        {
            1 => UploadResult.InvalidPackage,
            2 => UploadResult.InvalidManifestOrConf,
            3 => UploadResult.InvalidPermissions,
            5 => UploadResult.TooLarge,
            10 => UploadResult.NotCompatible,
            12 => UploadResult.MissingSignature,
            13 => UploadResult.NotCompatible,
            14 => UploadResult.NotCompatible,
            15 => UploadResult.UnknownError,
            27 => UploadResult.AlreadyExists,
            29 => UploadResult.UnknownError,
            _ => throw new DeviceCommunicationException(
                     new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError)),
        };
    }

    public async Task<UninstallResult> UninstallAcapAsync(ConnectInfo connectInfo, string acapName, CancellationToken ct)
    {
        // A blank name never reaches the device and is reported as not found.
        if (string.IsNullOrWhiteSpace(acapName))
        {
            return UninstallResult.ApplicationNotFound;
        }

        var httpClient = _httpClientFactory.CreateClient(HttpClientIds.Device);
        // UriBuilder keeps the scheme, host and port of ConnectInfo.Uri but replaces its path and
        // query; EscapeDataString turns "my app" into "my%20app".
        var uriBuilder = new UriBuilder(connectInfo.Uri)
        {
            Path = UninstallPath,
            Query = UninstallQuery + Uri.EscapeDataString(acapName)
        };

        var response = await httpClient.PostAsync(uriBuilder.Uri, null, ct);
        if (!response.IsSuccessStatusCode)
        {
            return UninstallResult.UnknownError;
        }

        string stringContent = await response.Content.ReadAsStringAsync(ct);
        if (!TryParseErrorCode(stringContent, out int errorCode))
        {
            return UninstallResult.Ok;
        }

        // Device codes 4, 10, 15 and any unknown code become UnknownError.
        return errorCode switch
        {
            1 => UninstallResult.ApplicationNotFound,
            4 => UninstallResult.UnknownError,
            10 => UninstallResult.UnknownError,
            15 => UninstallResult.UnknownError,
            _ => UninstallResult.UnknownError,
        };
    }

    /// <summary>
    /// Collects every digit in the body in order and parses them as one number, e.g. "Error: 12"
    /// gives 12. More digits than fit in an int make int.Parse throw OverflowException.
    /// </summary>
    private static bool TryParseErrorCode(string stringContent, out int errorCode)
    {
        if (!stringContent.Any(char.IsDigit))
        {
            errorCode = -1; // No digits found
            return false;
        }

        var digits = stringContent.Where(char.IsDigit).ToArray();
        errorCode = int.Parse(digits, System.Globalization.CultureInfo.InvariantCulture);
        return true;
    }
}

/// <summary>
/// Thrown when the list reply parses as XML but lacks expected nodes, attributes or required
/// values; the message says what was missing.
/// </summary>
public class MalformedResponseException(string message) : Exception(message)
{
}
