/*
 * Validated port number: construction rejects values outside 1 to 65535, and the value converts
 * implicitly to int.
 */
namespace DeviceManagerServer.Domain.Device
{
	public record Port
	{
		public Port(int port)
		{
			if (port < 1 || port > 65535)
			{
				throw new ArgumentOutOfRangeException(nameof(port), "Port number must be between 1 and 65535.");
			}

			Value = port;
		}

		public int Value { get; }

		public static implicit operator int(Port port) => port.Value;
	}
}
