/*
 * Bundles a device's basic properties with its security mode, without validation.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceProperties(BasicProperties BasicProperties, SecurityMode SecurityMode);
