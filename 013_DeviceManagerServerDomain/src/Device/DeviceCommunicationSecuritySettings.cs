/*
 * Holds whether certificate validation is active for device communication.
 */
namespace DeviceManagerServer.Domain.Device;

public record DeviceCommunicationSecuritySettings(bool IsCertificateValidationActive);
