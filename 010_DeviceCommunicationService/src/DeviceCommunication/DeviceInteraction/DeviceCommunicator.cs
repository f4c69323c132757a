/*
 * Single HTTP sender behind every service call: the five public methods differ only in HTTP verb
 * and content type and all pass to SendAsync. SendAsync builds a new handler and client for each
 * request, sends it, reads the whole body into a byte array and returns status and bytes as a
 * DeviceResponse, leaving decoding and the judgment of success to the calling service.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;

namespace DeviceCommunication.DeviceInteraction
{
    /// <summary>
    /// Sends each call over HttpClient to http://{Address}{urlPath} with the device's credentials
    /// (basic or digest, as the device asks). Redirects are not followed here: callers read them.
    /// </summary>
    [SingleInstance]
    public class DeviceCommunicator : IDeviceCommunicator
    {
        public Task<DeviceResponse> GetAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, CancellationToken ct) =>
            SendAsync(deviceConnectInfo, HttpMethod.Get, urlPath, null, ct);

        public Task<DeviceResponse> PostAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, JsonContent content, CancellationToken ct) =>
            SendAsync(deviceConnectInfo, HttpMethod.Post, urlPath, content, ct);

        public Task<DeviceResponse> PostXmlContentAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, StringContent content, CancellationToken ct) =>
            SendAsync(deviceConnectInfo, HttpMethod.Post, urlPath, content, ct);

        public Task<DeviceResponse> PutAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, JsonContent content, CancellationToken ct) =>
            SendAsync(deviceConnectInfo, HttpMethod.Put, urlPath, content, ct);

        /// <summary>
        /// PATCH is built from its method name and sent like the other verbs.
        /// </summary>
        public Task<DeviceResponse> PatchAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, HttpContent content, CancellationToken ct) =>
            SendAsync(deviceConnectInfo, new HttpMethod("PATCH"), urlPath, content, ct);

        private static async Task<DeviceResponse> SendAsync(DeviceConnectInfo deviceConnectInfo, HttpMethod method, string urlPath,
            HttpContent content, CancellationToken ct)
        {
            // WebRequestHandler sends through HttpWebRequest, whose digest authentication also works under Mono.
            var handler = new WebRequestHandler
            {
                AllowAutoRedirect = false,
                Credentials = new NetworkCredential(deviceConnectInfo.UserName, deviceConnectInfo.Password)
            };
            // Disposing the client ends the request, so the body is read into memory before this
            // block closes.
            using (var client = new HttpClient(handler))
            {
                var request = new HttpRequestMessage(method, new Uri(new Uri("http://" + deviceConnectInfo.Address), urlPath))
                {
                    Content = content
                };
                // A non-success status such as 401 or 404 does not throw here; only transport
                // failure or cancellation does, and callers read the status.
                var response = await client.SendAsync(request, ct).ConfigureAwait(false);
                // Kept as raw bytes so JSON answers and plain-text error bodies both reach the
                // caller unchanged.
                var body = response.Content != null ? await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false) : null;
                return new DeviceResponse(response, body);
            }
        }
    }
}
