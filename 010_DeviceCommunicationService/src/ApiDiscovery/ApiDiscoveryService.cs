/*
 * Asks a device, through the injected communicator, which APIs and features it offers, using three
 * independent requests that share no state between calls. Each method sends its request, checks
 * the HTTP status and only then parses the JSON body. It wraps the status code, reason phrase, a
 * validity flag and the parsed result in a response object. Parse failures in the API-list and SIP
 * calls are logged and returned as results rather than thrown.
 */
using System;
using System.Collections.Generic; 
using System.Linq;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service.ApiDiscovery.RequestResponse;

#pragma warning disable CS1591

namespace DeviceCommunication.Service.ApiDiscovery
{
    [SingleInstance]
    public class ApiDiscoveryService : IApiDiscoveryService
    {
        /// <summary>
        /// GetApiListAsync posts the getApiList JSON request to this path.
        /// </summary>
        private const string UrlPath = "/axis-cgi/apidiscovery.cgi";
        /// <summary>
        /// GetConfigDiscoveryAsync sends a GET to this path and follows one 301 or 308 answer to
        /// its Location.
        /// </summary>
        private const string ConfigDiscoveryPath = "/config/discover";
        /// <summary>
        /// Compared ordinally, so the state must match exactly: "Released" would not set the flag.
        /// </summary>
        private const string ReleasedApiState = "released";
        /// <summary>
        /// GetSipSupportInfoAsync posts the service-capabilities request to this path.
        /// </summary>
        private const string CallServicePath = "/vapix/call";
        
        /// <summary>
        /// Every request in this class goes through this communicator, which is the class's only
        /// field.
        /// </summary>
        private readonly IDeviceCommunicator deviceCommunicator;

        public ApiDiscoveryService(IDeviceCommunicator deviceCommunicator)
        {
            this.deviceCommunicator = deviceCommunicator;
        }

        /// <summary>
        /// On a non-success status, ApiList is null; on a successful parse it is a list, possibly
        /// empty. A NotSupportedException or JsonException during parsing is logged and gives an
        /// invalid result with a null ApiList.
        /// </summary>
        public async Task<GetApiListResponse> GetApiListAsync(
            DeviceConnectInfo deviceConnectInfo,
            CancellationToken ct)
        {
            var requestBody = JsonContent.Create(new GetApiListRequestJson());
            var response = await deviceCommunicator.PostAsync(deviceConnectInfo, UrlPath, requestBody, ct);

            if (!response.HttpResponseMessage.IsSuccessStatusCode)
            {
                return new GetApiListResponse(
                    response.HttpResponseMessage,
                    false);
            }

            try
            {
                var responseJson = JsonSerializer.Deserialize<GetApiListResponseJson>(response.Body);

                // Each JSON item is copied, in order, into an immutable item; a missing data or
                // apiList yields an empty list rather than null.
                var apiList = responseJson?.Data?.ApiList?.Select(
                    x => new GetApiListResponseApiListItem(
                        x.Id,
                        x.Version,
                        x.Status,
                        x.DocLink,
                        x.Name)).ToList() ?? new List<GetApiListResponseApiListItem>();

                // Validity needs data present and error absent, so a body holding only
                // {"error":{...}} is invalid even with HTTP 200.
                return new GetApiListResponse(
                    response.HttpResponseMessage,
                    responseJson?.Data != null && responseJson.Error == null,
                    apiList);
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is JsonException)
            {
                // Only these two exception types are caught here; any other exception propagates
                // to the caller.
                Log.Error("Exception when using getApiList in API Discovery service" +
                          $"for device at {deviceConnectInfo.Address}\r\n{ex}");

                return new GetApiListResponse(response.HttpResponseMessage, false);
            }
        }

        public async Task<GetConfigDiscoveryResponse> GetConfigDiscoveryAsync(
            DeviceConnectInfo deviceConnectInfo,
            CancellationToken ct)
        {
            // A 3xx answer is not a success status, so a redirect must be handled before the
            // status check below.
            var response = await deviceCommunicator.GetAsync(deviceConnectInfo, ConfigDiscoveryPath, ct);

            // Only one redirect is followed. If the second answer is another redirect, the check
            // below treats it as a failure.
            if (response.HttpResponseMessage.StatusCode == HttpStatusCode.MovedPermanently ||
                response.HttpResponseMessage.StatusCode == (HttpStatusCode)308) // returns 308 status code
            {
                var redirectPath = response.HttpResponseMessage.Headers.Location.ToString();
                // From here on, the redirected response replaces the first one for status and
                // body.
                response = await deviceCommunicator.GetAsync(deviceConnectInfo, redirectPath, ct);
            }

            if (!response.HttpResponseMessage.IsSuccessStatusCode)
            {
                // On failure no body is parsed, and the capabilities are zero.
                return new GetConfigDiscoveryResponse(
                    response.HttpResponseMessage.StatusCode, 
                    response.HttpResponseMessage.ReasonPhrase,
                    response.HttpResponseMessage.IsSuccessStatusCode,
                    0);
            }

            var responseJson = JsonSerializer.Deserialize<GetConfigDiscoveryResponseJson>(response.Body);
            
            // Starts with no flags; each check below ORs in one bit.
            Capabilities capabilities = 0;

            // The presence of the cert object is enough, whatever its contents.
            if (responseJson.Apis?.Cert != null)
                capabilities |= Capabilities.Cert;

            if (responseJson.Apis?.OidcSetup != null)
                capabilities |= Capabilities.OidcSetup;

            if (responseJson.Apis?.Ssh != null)
                capabilities |= Capabilities.Ssh;

            // For example, with cert and ssh present and network-settings v2 state "released", the
            // flags are 1|4|8 = 13.
            if (string.Equals(responseJson.Apis?.NetworkSettings?.V2?.State, ReleasedApiState, StringComparison.Ordinal))
                capabilities |= Capabilities.NetworkSettings;
                
            return new GetConfigDiscoveryResponse(
                response.HttpResponseMessage.StatusCode,
                response.HttpResponseMessage.ReasonPhrase,
                response.HttpResponseMessage.IsSuccessStatusCode,
                capabilities);
        }

        /// <summary>
        /// isValid reflects only the HTTP status, not whether parsing worked. A parse failure is
        /// logged and leaves IsSipSupported false, as does a non-success status or a missing
        /// Capabilities object.
        /// </summary>
        public async Task<GetSipSupportInfoResponse> GetSipSupportInfoAsync(
            DeviceConnectInfo deviceConnectInfo,
            CancellationToken ct)
        {
            var content = JsonContent.Create(new GetCallServiceCapabilitiesRequestJson());
            var httpResponseMessage = await deviceCommunicator.PostAsync(deviceConnectInfo, CallServicePath, content, ct);
            // Stays null unless the status is successful and parsing succeeds, so the ?? fallback
            // below gives false.
            GetCallServiceCapabilitiesResponseJson responseJson = null;

            if (httpResponseMessage.HttpResponseMessage.IsSuccessStatusCode)
            {
                try
                {
                    responseJson = JsonSerializer.Deserialize<GetCallServiceCapabilitiesResponseJson>(httpResponseMessage.Body);
                }
                catch (NotSupportedException ex)
                {
                    Log.Error($"Failed to parse service capabilities for device at {deviceConnectInfo.Address}\r\n{ex}");
                }
                catch (JsonException ex)
                {
                    Log.Error($"Failed to parse service capabilities for device at {deviceConnectInfo.Address}\r\n{ex}");
                }
            }
            
            return new GetSipSupportInfoResponse(
                httpResponseMessage.HttpResponseMessage,
                httpResponseMessage.HttpResponseMessage.IsSuccessStatusCode,
                isSipSupported: responseJson?.Capabilities?.Sip ?? false);
        }
    }
}
