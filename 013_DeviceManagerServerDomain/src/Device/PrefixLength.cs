/*
 * Stores a network prefix length from 0 to 128 and converts between it and IPv4 dotted subnet
 * masks, which only cover lengths up to 32.
 */
using System.Net;
using System.Numerics;

namespace DeviceManagerServer.Domain.Device
{
	public record PrefixLength
	{
		public PrefixLength(int prefixLength)
		{
			if (prefixLength < 0 || prefixLength > 128)
			{
				throw new ArgumentOutOfRangeException(nameof(prefixLength), "Prefix length must be between 0 and 128.");
			}
			Length = prefixLength;
		}

		public PrefixLength(string subnet)
		{
			var address = IPAddress.Parse(subnet);
			var bytes = address.GetAddressBytes();
			Array.Reverse(bytes);
			uint net = BitConverter.ToUInt32(bytes, 0);
			Length = 32 - BitOperations.TrailingZeroCount(net);
		}

		public int Length { get; }

		public string ToSubnetMask() => new IPAddress(ToSubnetMaskBytes()).ToString();

		public byte[] ToSubnetMaskBytes()
		{
			if(Length > 32)
			{
				throw new ArgumentException("Subnet masks are only valid for ipv4", nameof(Length));
			}

			// Length 0 is special-cased because C# masks a uint shift count to 5 bits, so shifting
			// by 32 would return all ones; 24 gives 0xFFFFFF00, reversed to 255.255.255.0.
			var array = BitConverter.GetBytes(Length == 0 ? 0 : uint.MaxValue << (32 - Length));
			Array.Reverse(array);
			return array;
		}
	}
}
