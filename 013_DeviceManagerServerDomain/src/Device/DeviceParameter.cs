/*
 * Pairs a device parameter key with its value; neither string is validated.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceParameter(string Key, string Value);
