/*
 * Result of adding a device: its numeric id and MAC address.
 */
namespace DeviceManagerServer.Service.Devices.Add;

public record AddDeviceResponse(int DeviceId, string Macaddress);
