namespace DeviceManagerServer.Domain.Device;


/// <summary>
/// Represents the device information.
/// </summary>
/// <param name="Id">
/// The device ID.
/// This property identifies the API being referenced and should remain
/// stable across versions.
/// </param>
/// <param name="Version">
/// The device version.
/// This value follows Semantic Versioning format.
/// </param>
/// <param name="Name">
/// The API name.
/// This property represents the user-friendly name or function of the API.
/// </param>
/// <param name="DocLink">
/// The API reference.
/// This property contains a link to the documentation associated with the API referenced by the Device ID.
/// </param>
public record DeviceApiEndpointInfo(
    string Id,
    string Version,
    string Name,
    string DocLink);
