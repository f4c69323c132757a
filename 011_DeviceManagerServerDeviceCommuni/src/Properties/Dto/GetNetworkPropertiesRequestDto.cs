/*
 * Request envelope naming an API version, a context and a method.
 */
namespace DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;

public record GetNetworkPropertiesRequestDto(string ApiVersion, string Context, string Method);
