/*
 * Records that System.Text.Json maps to and from a network description: a list of interfaces, each
 * with a state string and separate IPv4 and IPv6 sections of current and static addresses and
 * routers, plus a record holding only an integer error code. The JsonPropertyName attributes fix
 * each JSON key, so renaming a C# parameter leaves the wire format unchanged.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties
{
    namespace Dto
    {
        /// <summary>
        /// The JSON key is "devices" while the C# property is NetworkInterfaces; each array element
        /// describes one interface.
        /// </summary>
        public record NetworkData([property: JsonPropertyName("devices")] NetworkInterface[] NetworkInterfaces);

        public record NetworkInterface(
            [property: JsonPropertyName("IPv4")] Ipv4 Ipv4,
            [property: JsonPropertyName("IPv6")] Ipv6 Ipv6,
            [property: JsonPropertyName("state")] string State
        );

        /// <summary>
        /// Has the same members and JSON keys as Ipv6, so both sections read objects of identical
        /// shape.
        /// </summary>
        public record Ipv4(
            [property: JsonPropertyName("enabled")] bool Enabled,
            [property: JsonPropertyName("configurationMode")] string ConfigurationMode,
            [property: JsonPropertyName("addresses")] Addresses[] Addresses,
            [property: JsonPropertyName("staticAddressConfigurations")] StaticAddressConfigurations[] StaticAddressConfigurations,
            [property: JsonPropertyName("defaultRouter")] string DefaultRouter,
            [property: JsonPropertyName("staticDefaultRouter")] string StaticDefaultRouter
        );

        public record Ipv6(
            [property: JsonPropertyName("enabled")] bool Enabled,
            [property: JsonPropertyName("configurationMode")] string ConfigurationMode,
            [property: JsonPropertyName("addresses")] Addresses[] Addresses,
            [property: JsonPropertyName("staticAddressConfigurations")] StaticAddressConfigurations[] StaticAddressConfigurations,
            [property: JsonPropertyName("defaultRouter")] string DefaultRouter,
            [property: JsonPropertyName("staticDefaultRouter")] string StaticDefaultRouter
        );

        /// <summary>
        /// Each instance is one address entry; it differs from StaticAddressConfigurations only by
        /// the extra origin string.
        /// </summary>
        public record Addresses(
            [property: JsonPropertyName("address")] string Address,
            [property: JsonPropertyName("prefixLength")] int PrefixLength,
            [property: JsonPropertyName("origin")] string Origin
        );

        public record StaticAddressConfigurations(
            [property: JsonPropertyName("address")] string Address,
            [property: JsonPropertyName("prefixLength")] int PrefixLength
        );

        public record NetworkError([property: JsonPropertyName("error")] int Error);
    }

}
