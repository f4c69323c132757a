/*
 * Carries a discovered device's MAC, model, addresses and port, none of them validated.
 */
namespace DeviceManagerServer.Domain.Device;

public record DiscoveredDevice(string MacAddress, string ModelName, string IpAddress, string LinkLocalAddress, int Port);
