using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime;

/// <summary>
/// Defines an abstraction for constructing <see cref="IDateTimeClient"/> instances.
/// Selects the appropriate transport implementation (for example CGI-based vs ONVIF-based) based on firmware version and configuration.
/// </summary>
public interface IDateTimeDeviceClientFactory
{
    /// <summary>
    /// Creates an <see cref="IDateTimeClient"/> for the specified device connection.
    /// The concrete implementation is selected based on the provided firmware version and internal policy
    /// (for example, using CGI- or ONVIF-based date/time configuration).
    /// </summary>
    /// <param name="connectInfo">Device connection information, including base URI and credentials.</param>
    /// <param name="firmwareVersion">Firmware version of the target device, used to choose the appropriate client implementation.</param>
    /// <param name="ct">Cancellation token used to cancel the asynchronous construction operation.</param>
    /// <returns>An initialized <see cref="IDateTimeClient"/> instance ready for use.</returns>
    Task<IDateTimeClient> CreateAsync(ConnectInfo connectInfo, FirmwareVersion firmwareVersion, CancellationToken ct);
}
