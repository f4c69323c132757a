/*
 * Reply envelope for the network settings call; a missing data member makes the client read the
 * error member to choose an error status.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;

public record GetNetworkPropertiesResponseDto(
    [property: JsonPropertyName("apiVersion")]
    string ApiVersion,
    [property: JsonPropertyName("context")]
    string Context,
    [property: JsonPropertyName("method")]
    string Method,
    [property: JsonPropertyName("data")]
    NetworkData Data,
    [property: JsonPropertyName("error")]
    NetworkError NetworkError
);
