using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Service.ApiDiscovery
{
    /// <summary>
    /// Discovery calls report HTTP failures through the IsValid flag on the result rather than by
    /// throwing.
    /// </summary>
    public interface IApiDiscoveryService
    {
        /// <summary>
        /// Get apis.
        /// </summary>
        /// <remarks>
        /// To be able to retrieve a list of accessible apis, url path "/config/discover" shall be used.
        /// If the device does not support url path "/config/discover", url path
        /// "/axis-cgi/apidiscovery.cgi" can be used. Frameworks are preferred over APIs.
        /// </remarks>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="ct">Called to cancel task</param>
        /// <returns>GetApiListResponse</returns>
        Task<GetApiListResponse> GetApiListAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);

        /// <summary>
        /// Get apis.
        /// </summary>
        /// <remarks>
        /// This documents how to retrieve a list of accessible apis. Request: GET /config/discover Response: OK.
        /// </remarks>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="ct">Called to cancel task</param>
        /// <returns>GetConfigDiscoveryResponse</returns>
        Task<GetConfigDiscoveryResponse> GetConfigDiscoveryAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);

        /// <summary>
        /// Method to get a boolean if the sip method is supported or not
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="ct">Called to cancel task</param>
        /// <returns>The information if sip is supported or not</returns>
        /// <exception cref="CommonHttpRequestException">Exception if there was trouble with HttpClient or HttpRequest</exception>
        Task<GetSipSupportInfoResponse> GetSipSupportInfoAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);
    }
}
