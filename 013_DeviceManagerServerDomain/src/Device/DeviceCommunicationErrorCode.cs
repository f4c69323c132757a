using System.Collections.ObjectModel;
using System.Net;

namespace DeviceManagerServer.Domain.Device;

/// <summary>
/// Wraps an HTTP status code, accepting only the fixed set below, so any instance always holds one
/// of those five codes.
/// </summary>
public record DeviceCommunicationErrorCode
{
    private static readonly ReadOnlyCollection<HttpStatusCode> validHttpStatusCodes = new([
        HttpStatusCode.BadRequest,             // Used for invalid requests
        HttpStatusCode.Unauthorized,           // Indicates security issues (e.g., wrong API key) 
        HttpStatusCode.NotFound,               // The web form does not exist on the device
        HttpStatusCode.InternalServerError,    // Indicates a general failure on the device side
        HttpStatusCode.NotImplemented,         // The device does not support the requested functionality
    ]);

    private readonly HttpStatusCode value;

    public DeviceCommunicationErrorCode(HttpStatusCode httpStatusCode)
    {
        // Any other code, including success codes, is rejected here rather than stored.
        if (!validHttpStatusCodes.Contains(httpStatusCode))
        {
            throw new ArgumentOutOfRangeException(nameof(httpStatusCode), $"The HTTP status code {httpStatusCode} is not a valid device communication fault code.");
        }

        this.value = httpStatusCode;
    }

    public HttpStatusCode Value => this.value;
}
