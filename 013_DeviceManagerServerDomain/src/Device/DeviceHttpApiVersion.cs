/*
 * Wraps a device HTTP API version number; construction rejects zero and negatives, so each
 * instance holds a positive value.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceHttpApiVersion
{
    private readonly int value;

    public DeviceHttpApiVersion(int apiVersion)
    {
        if (apiVersion <= 0) throw new ArgumentOutOfRangeException(nameof(apiVersion), "API Version ID must be positive.");

        this.value = apiVersion;
    }

    public int Value => this.value;
}
