/*
 * Defines the HTTP calls that the services make to a device. Each call takes connection info, a
 * URL path and, for writes, a body, and returns a DeviceResponse. Callers read the
 * HttpResponseMessage and Body from that response and check the status themselves. POST and PUT
 * take JSON content, the XML variant takes string content, and PATCH accepts any HttpContent.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS1591

namespace DeviceCommunication.DeviceInteraction
{
    public interface IDeviceCommunicator
    {
        Task<DeviceResponse> GetAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, CancellationToken ct);
        Task<DeviceResponse> PostAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, JsonContent content, CancellationToken ct);
        Task<DeviceResponse> PostXmlContentAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, StringContent content, CancellationToken ct);
        Task<DeviceResponse> PutAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, JsonContent content, CancellationToken ct);
        Task<DeviceResponse> PatchAsync(DeviceConnectInfo deviceConnectInfo, string urlPath, HttpContent content, CancellationToken ct);
    }
}
