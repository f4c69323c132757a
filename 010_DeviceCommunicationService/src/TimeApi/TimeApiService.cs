using System;
using System.Globalization;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service.TimeApi.RequestResponse;

namespace DeviceCommunication.Service.TimeApi
{
    /// <summary>
    /// Calls the device's JSON time API. A call is valid when the device answers with a success status,
    /// data and no error object; otherwise the reason carries the device's error message or answer.
    /// </summary>
    public class TimeApiService : ITimeApiService
    {
        private const string UrlPath = "/axis-cgi/time.cgi";
        private const string ApiVersion = "1.0";

        private readonly IDeviceCommunicator deviceCommunicator;

        public TimeApiService(IDeviceCommunicator deviceCommunicator)
        {
            this.deviceCommunicator = deviceCommunicator;
        }

        /// <summary>
        /// DateTime is the device's UTC time as it sends it ("2024-03-05T08:07:09Z"); TimeZone is its POSIX
        /// time zone, the one SetPosixTimeZoneAsync sets.
        /// </summary>
        public async Task<GetDateTimeInfoResponse> GetDateTimeInfoAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct)
        {
            var (response, reply) = await CallAsync(deviceConnectInfo, new { apiVersion = ApiVersion, method = "getDateTimeInfo" }, ct);
            return new GetDateTimeInfoResponse(response.HttpResponseMessage.StatusCode, Reason(response, reply), IsValid(response, reply),
                reply?.Data?.DateTime, reply?.Data?.PosixTimeZone);
        }

        /// <summary>
        /// A Local time is converted to UTC; an Unspecified one is taken as UTC.
        /// </summary>
        public async Task<SetDateTimeResponse> SetDateTimeAsync(DeviceConnectInfo deviceConnectInfo, DateTime dateTime, CancellationToken ct)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            var request = new
            {
                apiVersion = ApiVersion,
                method = "setDateTime",
                @params = new { dateTime = utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) }
            };
            var (response, reply) = await CallAsync(deviceConnectInfo, request, ct);
            return new SetDateTimeResponse(response.HttpResponseMessage.StatusCode, Reason(response, reply), IsValid(response, reply));
        }

        public async Task<SetPosixTimeZoneResponse> SetPosixTimeZoneAsync(DeviceConnectInfo deviceConnectInfo, string posixTimeZone,
            bool enableDaylightSavingTime, CancellationToken ct)
        {
            var request = new
            {
                apiVersion = ApiVersion,
                method = "setPosixTimeZone",
                @params = new { posixTimeZone, enableDst = enableDaylightSavingTime }
            };
            var (response, reply) = await CallAsync(deviceConnectInfo, request, ct);
            return new SetPosixTimeZoneResponse(response.HttpResponseMessage.StatusCode, Reason(response, reply), IsValid(response, reply));
        }

        /// <summary>
        /// The answer is read only on a success status; a device without the API answers 404 with a text body.
        /// </summary>
        private async Task<(DeviceResponse, TimeApiResponseJson)> CallAsync<T>(DeviceConnectInfo deviceConnectInfo, T request, CancellationToken ct)
        {
            var response = await deviceCommunicator.PostAsync(deviceConnectInfo, UrlPath, JsonContent.Create(request), ct);
            var reply = response.HttpResponseMessage.IsSuccessStatusCode
                ? JsonSerializer.Deserialize<TimeApiResponseJson>(response.Body)
                : null;
            return (response, reply);
        }

        private static bool IsValid(DeviceResponse response, TimeApiResponseJson reply) =>
            response.HttpResponseMessage.IsSuccessStatusCode && reply?.Data != null && reply.Error == null;

        private static string Reason(DeviceResponse response, TimeApiResponseJson reply)
        {
            var detail = reply?.Error?.Message ?? (response.Body != null ? Encoding.UTF8.GetString(response.Body).Trim() : null);
            return IsValid(response, reply) || string.IsNullOrEmpty(detail)
                ? response.HttpResponseMessage.ReasonPhrase
                : $"{response.HttpResponseMessage.ReasonPhrase} - {detail}";
        }
    }
}
