/*
 * Carries optional device-search criteria: an inclusive IP range parsed up front, plus MAC address
 * and model name strings that are stored as given. IsIpAddressInsideSearchBracket tests a found
 * address against that range.
 */
using System.Linq;
using System.Net;

namespace DeviceManagerServer.Domain.DeviceDiscover
{
	public record SearchFilters
	{
		/// <summary>
		/// A null bound leaves that side of the range open, and a non-null string that fails to
		/// parse throws ArgumentException.
		/// </summary>
		public SearchFilters(string? ipAddressLowerInclusive, string? ipAddressUpperInclusive, string? macAddress, string? modelName)
		{
			IPAddress? lowerBracket = null, upperBracket = null;
			if(ipAddressLowerInclusive is not null 
				&& !IPAddress.TryParse(ipAddressLowerInclusive, out lowerBracket))
			{
				throw new ArgumentException($"'{ipAddressLowerInclusive}' is not a valid IP address.");
			}
			if(ipAddressUpperInclusive is not null 
				&& !IPAddress.TryParse(ipAddressUpperInclusive, out upperBracket))
			{
				throw new ArgumentException($"'{ipAddressUpperInclusive}' is not a valid IP address.");
			}

			IpAddressLowerBracket = lowerBracket;
			IpAddressUpperBracket = upperBracket;
			MacAddress = macAddress;
			ModelName = modelName;
		}

		public IPAddress? IpAddressLowerBracket { get; }
		public IPAddress? IpAddressUpperBracket { get; }
		public string? MacAddress { get; }
		public string? ModelName { get; }

		public bool IsIpAddressInsideSearchBracket(IPAddress? foundIp)
		{
			if(IpAddressLowerBracket is null && IpAddressUpperBracket is null)
			{
				return true;
			}

			// Once at least one bound is set, a device without an address never matches.
			if (foundIp is null)
			{
				return false;
			}

			// A missing bound defaults to the extremes for the length of the found address.
			byte[] ip = foundIp.GetAddressBytes(),
				   lower = IpAddressLowerBracket?.GetAddressBytes() ?? new byte[ip.Length],
				   upper = IpAddressUpperBracket?.GetAddressBytes() ?? Enumerable.Repeat((byte)255, ip.Length).ToArray();


			for (int i = 0; i < ip.Length; i++)
			{
				if (ip[i] < lower[i])
				{
					 return false;
				}
				
				if(ip[i] != lower[i])
				{
					break;
				}
			}

			// Mirrors the lower-bound check against the upper bound, so both ends are inclusive.
			for (int i = 0; i < ip.Length; i++)
			{
				if (ip[i] > upper[i])
				{
					 return false;
				}

				if (ip[i] != upper[i])
				{
					break;
				}
			}

			return true;
		}
	}
}
