/*
 * Wraps a positive integer device identifier; zero or a negative value throws
 * ArgumentOutOfRangeException.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceId
{
    private readonly int value;

    public DeviceId(int value)
    {
        if (value <= 0) throw new ArgumentOutOfRangeException(nameof(value), "Device ID must be a positive integer.");
        this.value = value;
    }

    public int Value => this.value;

    /// <summary>
    /// Formats, for example, the value 42 as Device#42.
    /// </summary>
    public override string ToString() => $"Device#{this.Value}";
}
