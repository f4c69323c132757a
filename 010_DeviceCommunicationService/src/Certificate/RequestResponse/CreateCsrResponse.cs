/*
 * Holds the CSR read from the "data" field of a successful CSR response.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class CreateCsrResponse
{
    [JsonPropertyName("data")]
    public string Data { get; set; } = null!;
}
