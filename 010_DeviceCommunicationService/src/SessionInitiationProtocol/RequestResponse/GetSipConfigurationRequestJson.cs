/*
 * Request body for reading SIP configuration. System.Text.Json writes it as
 * {"axcall:GetSIPConfiguration":{}}, because the nested class has no properties.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class GetSipConfigurationRequestJson
{
    public GetSipConfigurationRequestJson() => AxcallGetSipConfiguration = new AxcallGetSipConfiguration();

    [JsonPropertyName("axcall:GetSIPConfiguration")]
    public AxcallGetSipConfiguration AxcallGetSipConfiguration { get; set; }
}

public class AxcallGetSipConfiguration
{
}
