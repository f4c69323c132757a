/*
 * Choices for the source of a Dot1X EAP identity; DeviceMacAddress is the default.
 */
namespace DeviceManagerServer.Domain.Certificate;

public enum Dot1XEapIdentityType
{
    DeviceMacAddress,
    DeviceHostName,
    Custom
}
