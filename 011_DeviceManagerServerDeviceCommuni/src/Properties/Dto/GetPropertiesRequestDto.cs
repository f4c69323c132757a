/*
 * Carries the API version, context and method name of a properties request.
 */
namespace DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;

public record GetPropertiesRequestDto(string ApiVersion, string Context, string Method);
