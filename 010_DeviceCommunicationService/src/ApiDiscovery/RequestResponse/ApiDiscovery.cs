/*
 * Defines the JSON shapes sent to and read from the device, mapping each property to its exact key
 * through JsonPropertyName. Request types fill their values in constructors, so a bare new
 * serializes to a complete request. Response types are settable properties that the deserializer
 * fills; a missing key leaves null or false.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

#pragma warning disable CS1591
namespace DeviceCommunication.Service.ApiDiscovery.RequestResponse
{
    public class ApiDiscoveryServiceErrorJson
    {
        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }
    }

    #region GetApiListRequestJson

    public class GetApiListRequestJson
    {
        /// <summary>
        /// A default instance serializes as {"apiVersion":"1.0","method":"getApiList"}.
        /// </summary>
        public GetApiListRequestJson()
        {
            ApiVersion = "1.0";
            Method = "getApiList";
        }
        
        [JsonPropertyName("apiVersion")]
        public string ApiVersion { get; set; }
        
        [JsonPropertyName("method")]
        public string Method { get; set; }
    }

    #endregion GetApiListRequestJson

    #region GetApiListResponseJson

    public class GetApiListResponseApiListItemJson
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }

        [JsonPropertyName("status")]
        public string Status { get; set; }
        
        [JsonPropertyName("docLink")]
        public string DocLink { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// ApiList is null when the key is absent; GetApiListAsync then substitutes an empty list.
    /// </summary>
    public class GetApiListResponseDataJson
    {
        [JsonPropertyName("apiList")]
        public List<GetApiListResponseApiListItemJson> ApiList { get; set; }
    }

    public class GetApiListResponseJson
    {
        [JsonPropertyName("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonPropertyName("context")]
        public string Context { get; set; }

        [JsonPropertyName("method")]
        public string Method { get; set; }

        [JsonPropertyName("data")]
        public GetApiListResponseDataJson Data { get; set; }
        
        /// <summary>
        /// Any non-null error object makes GetApiListAsync report the result invalid, even when
        /// data is also present.
        /// </summary>
        [JsonPropertyName("error")]
        public TimeApi.RequestResponse.TimeApiErrorJson Error { get; set; }
    }

    #endregion GetApiListResponseJson

    #region GetConfigDiscovery

    public class GetConfigDiscoveryResponseJson
    {
        [JsonPropertyName("apis")]
        public GetConfigDiscoveryData Apis { get; set; }

        /// <summary>
        /// This aliases Apis, so a body with either "apis" or "configuration_units" fills the same
        /// data. If both keys appear, the one read last wins, and serializing writes the same value
        /// under both keys.
        /// </summary>
        [JsonPropertyName("configuration_units")]
        public GetConfigDiscoveryData ConfigurationUnits
        {
            get => Apis;
            set => Apis = value;
        }
    }

    /// <summary>
    /// Only these four keys are mapped; with default serializer options, other keys in the object
    /// are skipped.
    /// </summary>
    public class GetConfigDiscoveryData
    {
        [JsonPropertyName("cert")]
        public Cert Cert { get; set; }

        [JsonPropertyName("oidcsetup")]
        public OidcSetup OidcSetup { get; set; }

        [JsonPropertyName("ssh")]
        public Ssh Ssh { get; set; }
        
        [JsonPropertyName("network-settings")]
        public NetworkSettings NetworkSettings { get; set; }
    }

    /// <summary>
    /// Only v1 is captured, and GetConfigDiscoveryAsync checks only that this object is non-null,
    /// not its version.
    /// </summary>
    public class Cert
    {
        [JsonPropertyName("v1")]
        public ApiVersion V1 { get; set; }
    }

    public class OidcSetup
    {
        [JsonPropertyName("v1")]
        public ApiVersion V1 { get; set; }
    }

    public class Ssh
    {
        [JsonPropertyName("v1")]
        public ApiVersion V1 { get; set; }
    }

    /// <summary>
    /// Only v2 is captured; its State decides the NetworkSettings flag.
    /// </summary>
    public class NetworkSettings
    {
        [JsonPropertyName("v2")]
        public ApiVersion V2 { get; set; }
    }

    /// <summary>
    /// Describes one API version entry. The discovery service reads only State, and only for
    /// network settings.
    /// </summary>
    public class ApiVersion
    {
        [JsonPropertyName("doc")]
        public string Doc { get; set; }

        [JsonPropertyName("doc_html")]
        public string DocHtml { get; set; }

        [JsonPropertyName("model")]
        public string Model { get; set; }

        [JsonPropertyName("rest_api")]
        public string RestApi { get; set; }

        [JsonPropertyName("rest_openapi")]
        public string RestOpenapi { get; set; }

        [JsonPropertyName("rest_ui")]
        public string RestUi { get; set; }

        [JsonPropertyName("state")]
        public string State { get; set; }

        [JsonPropertyName("version")]
        public string Version { get; set; }
    }

    #endregion GetConfigDiscovery

    #region GetCallServiceCapabilitiesRequestJson

    public class GetCallServiceCapabilitiesRequestJson
    {
        /// <summary>
        /// A default instance serializes as {"axcall:GetServiceCapabilities":{}}.
        /// </summary>
        public GetCallServiceCapabilitiesRequestJson()
        {
            AxcallGetServiceCapabilitiesRequest = new AxcallGetServiceCapabilitiesRequest();
        }

        [JsonPropertyName("axcall:GetServiceCapabilities")]
        public AxcallGetServiceCapabilitiesRequest AxcallGetServiceCapabilitiesRequest { get; set; }
    }

    /// <summary>
    /// Has no properties, so it serializes as an empty JSON object.
    /// </summary>
    public class AxcallGetServiceCapabilitiesRequest
    {
        //Empty Object
    }
    #endregion GetCallServiceCapabilitiesRequestJson

    #region GetCallServiceCapabilitiesResponseJson

    /// <summary>
    /// Keys are matched case-sensitively under default options, so a lowercase "capabilities" would
    /// leave this null.
    /// </summary>
    public class GetCallServiceCapabilitiesResponseJson
    {
        [JsonPropertyName("Capabilities")]
        public GetServiceCapabilitiesCapabilities Capabilities { get; set; }
    }

    public class GetServiceCapabilitiesCapabilities
    {
        /// <summary>
        /// Booleans default to false when their key is missing; the discovery service reads only
        /// Sip.
        /// </summary>
        [JsonPropertyName("SIP")]
        public bool Sip { get; set; }

        [JsonPropertyName("DTMF")]
        public bool Dtmf { get; set; }

        [JsonPropertyName("AudioCodec")]
        public bool AudioCodec { get; set; }

        [JsonPropertyName("MediaEncryption")]
        public bool MediaEncryption { get; set; }

        [JsonPropertyName("Certificate")]
        public bool Certificate { get; set; }

        [JsonPropertyName("Attribute")]
        public bool Attribute { get; set; }
    }

    #endregion GetCallServiceCapabilitiesResponseJson
}
