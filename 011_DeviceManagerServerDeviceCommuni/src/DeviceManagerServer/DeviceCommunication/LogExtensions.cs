/*
 * Defines source-generated warning messages for two cases: no device responding at an address, and
 * a device returning malformed ACAP data. Both fill the {address} placeholder from the
 * ConnectInfo.
 */
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.DeviceCommunication;

public static partial class LogExtensions
{
    [LoggerMessage(
        Level = LogLevel.Warning,
        Message = "No device found or is responding at {address}")]
    public static partial void LogNoDeviceAtAddress(this ILogger logger, ConnectInfo address);
    
    [LoggerMessage(
        Level = LogLevel.Warning,
        Message = "Device at {address} is responding with malformed ACAP data")]
    public static partial void LogMalformedAcapData(this ILogger logger, ConnectInfo address);
}
