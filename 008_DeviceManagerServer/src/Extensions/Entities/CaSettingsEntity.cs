/*
 * Holds the CA settings JSON kept under the CASettings key; each attribute maps a property to its
 * stored JSON name, so Certificate reads from CACertificate.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.Extensions.Entities;

public record CaSettingsEntity(
    [property: JsonPropertyName("CACertificate")] byte[] Certificate,
    [property: JsonPropertyName("EncryptedPassPhrase")] string EncryptedPassPhrase,
    [property: JsonPropertyName("ShouldRememberPassPhrase")] bool ShouldRememberPassPhrase,
    [property: JsonPropertyName("ValidDays")] int ValidDays);
