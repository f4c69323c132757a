namespace DeviceManagerServer.Domain.Device;

/// <summary>
/// Represents the device's basic properties.
/// </summary>
/// <param name="Macaddress">
/// The device macaddress.
/// </param>
/// <param name="FirmwareVersion">
/// The device firmware version.
/// </param>
/// <param name="Model">
/// The device model.
/// </param>
/// <param name="Manufacturer">
/// The device manufacturer name.
/// </param>
/// <param name="ProductType">
/// The device product type.
/// </param>
/// <param name="HardwareId">
/// The device hardware id
/// </param>
public record BasicProperties(
    string Macaddress,
    FirmwareVersion FirmwareVersion,
    string Model,
    string Manufacturer,
    string ProductType,
    string HardwareId);
