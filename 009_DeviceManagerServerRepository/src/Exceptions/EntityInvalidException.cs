/*
 * Exception whose message names the invalid column and the DeviceId, e.g. Invalid value in column
 * "Port" for the given device.
 */
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Repository.Exceptions;

public class EntityInvalidException : Exception
{
    public EntityInvalidException(string columnName, DeviceId deviceId)
        : base($"Invalid value in column \"{columnName}\" for {deviceId}.") { }
}
