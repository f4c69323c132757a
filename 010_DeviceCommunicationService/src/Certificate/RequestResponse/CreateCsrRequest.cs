/*
 * Builds the JSON body for a CSR request, {"data":{"subject":...}}. The alias travels in the URL
 * path, not here.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class CreateCsrRequest(CreateCsrData data)
{
    [JsonPropertyName("data")]
    public CreateCsrData Data { get; } = data;
}

public class CreateCsrData(string subject)
{
    [JsonPropertyName("subject")]
    public string Subject { get; } = subject;
}
