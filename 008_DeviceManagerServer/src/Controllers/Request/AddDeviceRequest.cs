/*
 * Holds a host, port and optional credentials for adding one device.
 */
namespace DeviceManagerServer.Controllers.Request
{
    public record AddDeviceRequest(string Host,             
        int Port,
        string? Username,
        string? Password
    );
}
