using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Infrastructure;

/// <summary>
/// Exception thrown when device communication fails with a specific error code.
/// Used to convey error information from device operations back to the caller for proper handling.
/// </summary>
/// <param name="errorCode">Device communication error code indicating the type of failure.</param>
public class DeviceCommunicationException(DeviceCommunicationErrorCode errorCode) : Exception
{
    /// <summary>
    /// Gets the device communication error code associated with this exception.
    /// </summary>
    public DeviceCommunicationErrorCode ErrorCode { get; } = errorCode;

    /// <summary>
    /// Gets the error message describing the exception.
    /// </summary>
    public override string Message =>
        $"Device communication failed with error code: {(int)ErrorCode.Value}";
}
