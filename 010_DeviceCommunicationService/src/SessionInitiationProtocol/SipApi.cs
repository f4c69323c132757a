/*
 * Maps each SIP operation onto one JSON POST to the device's call service, where the key "axcall:"
 * plus the operation name selects what the device does. Requests are serialized with member names
 * kept as written; the reply is parsed only on a success status, and every result carries status,
 * validity and a reason built from the same response. Operations that return data hand back null
 * data when the call fails, so callers check IsValid or null before use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;
using DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Posts the axcall: operations to the device's call service. A call is valid when the device answers
    /// with a success status; otherwise the reason carries the device's answer.
    /// </summary>
    public class SipApi : ISipApi
    {
        /// <summary>
        /// Every operation goes to this one path; the JSON key, not the URL, names the operation.
        /// </summary>
        private const string CallServicePath = "/vapix/call";

        /// <summary>
        /// Member names as written: JsonContent's web defaults would send "sipAccountId" for SIPAccountId.
        /// </summary>
        private static readonly JsonSerializerOptions NamesAsWritten = new JsonSerializerOptions();

        private readonly IDeviceCommunicator deviceCommunicator;

        public SipApi(IDeviceCommunicator deviceCommunicator)
        {
            this.deviceCommunicator = deviceCommunicator;
        }

        /// <summary>
        /// Uses its own request type rather than Operation; a failed call yields null configuration
        /// data.
        /// </summary>
        public async Task<GetSipConfigurationResponseInfo> GetSipConfigurationAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct)
        {
            var response = await CallAsync(deviceConnectInfo, new GetSipConfigurationRequestJson(), ct);
            var reply = Read<GetSipConfigurationResponseJson>(response);
            return new GetSipConfigurationResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response),
                reply == null ? null : new SipConfigurationData { SipConfiguration = reply.SipConfiguration });
        }

        public async Task<SetSipConfigurationResponseInfo> SetSipConfigurationAsync(DeviceConnectInfo deviceConnectInfo,
            SipConfigurationData sipConfigurationData, CancellationToken ct)
        {
            // The caller's data must not be null, because its SipConfiguration is read here before
            // anything is sent.
            var response = await CallAsync(deviceConnectInfo, new SetSipConfigurationRequestJson(sipConfigurationData.SipConfiguration), ct);
            return new SetSipConfigurationResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response));
        }

        public async Task<GetSipAccountsResponseInfo> GetSipAccountsAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct)
        {
            // Sends {"axcall:GetSIPAccounts":{}}, an operation with no parameters.
            var response = await CallAsync(deviceConnectInfo, Operation("GetSIPAccounts", new { }), ct);
            var reply = Read<GetSipAccountsResponseJson>(response);
            // Each account read is wrapped in its own SipAccountData; a failed call or a reply
            // without a list gives null.
            return new GetSipAccountsResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response),
                reply?.SipAccounts?.Select(a => new SipAccountData { SipAccount = a }).ToList());
        }

        /// <summary>
        /// An account without an Id is added; the device answers the id it has under.
        /// </summary>
        public async Task<SetSipAccountResponseInfo> SetSipAccountAsync(DeviceConnectInfo deviceConnectInfo, SipAccountData sipAccountData,
            CancellationToken ct)
        {
            var response = await CallAsync(deviceConnectInfo, new SetSipAccountRequestJson(sipAccountData.SipAccount), ct);
            // The returned id is null when the call failed.
            var reply = Read<SetSipAccountResponseJson>(response);
            return new SetSipAccountResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response),
                reply?.SipAccountId);
        }

        public async Task<RemoveSipAccountsResponseInfo> RemoveSipAccountAsync(DeviceConnectInfo deviceConnectInfo, string sipAccountId,
            CancellationToken ct)
        {
            // Sends {"axcall:RemoveSIPAccount":{"SIPAccountId":id}}; the member name reaches the
            // device as written thanks to NamesAsWritten.
            var response = await CallAsync(deviceConnectInfo, Operation("RemoveSIPAccount", new { SIPAccountId = sipAccountId }), ct);
            return new RemoveSipAccountsResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response));
        }

        public async Task<SetDtmfConfigurationResponseInfo> SetDtmfConfigurationAsync(DeviceConnectInfo deviceConnectInfo, string name,
            CancellationToken ct)
        {
            // The nested anonymous objects give
            // {"axcall:SetDTMFConfiguration":{"DTMFConfiguration":{"Name":name}}}.
            var request = Operation("SetDTMFConfiguration", new { DTMFConfiguration = new { Name = name } });
            var response = await CallAsync(deviceConnectInfo, request, ct);
            var reply = Read<SetDtmfConfigurationResponseJson>(response);
            return new SetDtmfConfigurationResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response),
                reply?.DtmfConfigurationId);
        }

        public async Task<RemoveDtmfConfigurationResponseInfo> RemoveDtmfConfigurationAsync(DeviceConnectInfo deviceConnectInfo,
            string configurationId, CancellationToken ct)
        {
            var request = Operation("RemoveDTMFConfiguration", new { DTMFConfigurationId = configurationId });
            var response = await CallAsync(deviceConnectInfo, request, ct);
            return new RemoveDtmfConfigurationResponseInfo(response.HttpResponseMessage.StatusCode, Reason(response), IsValid(response));
        }

        /// <summary>
        /// {"axcall:&lt;operation&gt;": parameters}, for the operations without a request type of their own.
        /// </summary>
        private static Dictionary<string, object> Operation(string operation, object parameters) =>
            new Dictionary<string, object> { ["axcall:" + operation] = parameters };

        /// <summary>
        /// Dictionary values typed object are written by their runtime type, so the anonymous
        /// parameter objects keep all their members in the JSON.
        /// </summary>
        private Task<DeviceResponse> CallAsync<T>(DeviceConnectInfo deviceConnectInfo, T request, CancellationToken ct) =>
            deviceCommunicator.PostAsync(deviceConnectInfo, CallServicePath, JsonContent.Create(request, options: NamesAsWritten), ct);

        /// <summary>
        /// The answer is read only on a success status; a device without the call service answers 404 with a text body.
        /// </summary>
        private static T Read<T>(DeviceResponse response) where T : class =>
            IsValid(response) ? JsonSerializer.Deserialize<T>(response.Body) : null;

        /// <summary>
        /// Success here means a status from 200 to 299; no check of the reply's content is made.
        /// </summary>
        private static bool IsValid(DeviceResponse response) => response.HttpResponseMessage.IsSuccessStatusCode;

        /// <summary>
        /// For a refused call the trimmed UTF-8 body is appended, for example "Not Found - "
        /// followed by the device's text; a success, or a body that trims to nothing, gives the
        /// bare reason phrase.
        /// </summary>
        private static string Reason(DeviceResponse response)
        {
            var body = response.Body != null ? Encoding.UTF8.GetString(response.Body).Trim() : string.Empty;
            return IsValid(response) || body.Length == 0
                ? response.HttpResponseMessage.ReasonPhrase
                : $"{response.HttpResponseMessage.ReasonPhrase} - {body}";
        }
    }
}
