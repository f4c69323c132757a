/*
 * Wraps a host name or address, accepting only values that Uri.CheckHostName classifies as a DNS
 * name, IPv4 or IPv6.
 */
namespace DeviceManagerServer.Domain.Device;

public record Host
{
    private readonly string value;

    public Host(string host)
    {
        if (!IsValidFormat(host))
        {
            throw new ArgumentException("The host value is not in a valid format.", nameof(host));
        }

        this.value = host;
    }

    public string Value => this.value;

    public override string ToString() => this.Value;

    private static bool IsValidFormat(string host)
    {
        // Basic and Unknown results are rejected. Null or empty input yields Unknown, so the
        // constructor throws ArgumentException.
        var type = Uri.CheckHostName(host);
        return type is UriHostNameType.Dns or UriHostNameType.IPv4 or UriHostNameType.IPv6;
    }
}
