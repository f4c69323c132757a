/*
 * Separates plain HTTP from HTTPS; Http is the zero default.
 */
namespace DeviceManagerServer.Domain.Device;
public enum HttpScheme
{
    Http,
    Https
}
