namespace DeviceManagerServer.Domain.Device;

/// <summary>
/// Represents information needed to establish a connection with device.
/// </summary>
public record ConnectInfo
{
    /// <summary>
    /// Set once in either constructor; a "with" copy keeps the same Uri.
    /// </summary>
    private readonly Uri _uri;

    /// <summary>
    /// Initializes a new <see cref="ConnectInfo"/> instance with the specified URI.
    /// </summary>
    /// <param name="uri">URI pointing to the device API endpoint.</param>
    public ConnectInfo(Uri uri)
    {
        _uri = uri;
    }

    /// <summary>
    /// Initializes a new <see cref="ConnectInfo"/> instance with the specified protocol, host, and port.
    /// </summary>
    /// <param name="httpScheme">URI scheme.</param>
    /// <param name="host">Device's host name.</param>
    /// <param name="port">Port on which the device is listening.</param>
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown if the provided <paramref name="httpScheme"/> does not match one of the expected <see cref="HttpScheme"/> values.
    /// </exception>
    /// <exception cref="ArgumentException">
    /// Thrown if the URI cannot be constructed from the provided parameters.
    /// </exception>
    public ConnectInfo(HttpScheme httpScheme, Host host, Port port)
    {
        // Any HttpScheme value outside Http and Https, such as a value cast from an integer, is
        // rejected here before a URI is built.
        var scheme = httpScheme switch
        {
            HttpScheme.Http => Uri.UriSchemeHttp,
            HttpScheme.Https => Uri.UriSchemeHttps,
            _ => throw new ArgumentOutOfRangeException(nameof(httpScheme), httpScheme, "Unexpected enum value")
        };

        var builder = new UriBuilder
        {
            Scheme = scheme,
            Host = host.Value,
            Port = port.Value
        };

        // UriBuilder.Uri throws UriFormatException on an invalid host rather than returning null,
        // so the null check is a fallback that in practice never fires.
        _uri = builder.Uri ?? throw new ArgumentException("Failed to construct URI from provided parameters");
    }

    /// <summary>
    /// Gets the URI used to connect to the device.
    /// </summary>
    public Uri Uri { get => _uri; }

    /// <summary>
    /// Returns the string representation of the URI used to connect to the device.
    /// </summary>
    public override string ToString() => Uri.ToString();
}
