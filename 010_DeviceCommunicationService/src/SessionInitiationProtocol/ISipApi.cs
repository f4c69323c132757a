using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Call-service configuration for devices whose discovery reports SIP support.
    /// </summary>
    public interface ISipApi
    {
        /// <summary>
        /// Get SIP settings
        /// </summary>
        Task<GetSipConfigurationResponseInfo> GetSipConfigurationAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);

        /// <summary>
        /// Change SIP settings
        /// </summary>
        Task<SetSipConfigurationResponseInfo> SetSipConfigurationAsync(DeviceConnectInfo deviceConnectInfo, SipConfigurationData sipConfigurationData, CancellationToken ct);

        /// <summary>
        /// Get SIP user accounts (list all)
        /// </summary>
        Task<GetSipAccountsResponseInfo> GetSipAccountsAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);

        /// <summary>
        /// Add/Change SIP user account
        /// </summary>
        Task<SetSipAccountResponseInfo> SetSipAccountAsync(DeviceConnectInfo deviceConnectInfo, SipAccountData sipAccountData, CancellationToken ct);

        /// <summary>
        /// Remove SIP user account(s)
        /// </summary>
        Task<RemoveSipAccountsResponseInfo> RemoveSipAccountAsync(DeviceConnectInfo deviceConnectInfo, string sipAccountId, CancellationToken ct);

        /// <summary>
        /// Set DTMF Configuration
        /// </summary>
        Task<SetDtmfConfigurationResponseInfo> SetDtmfConfigurationAsync(DeviceConnectInfo deviceConnectInfo, string name, CancellationToken ct);

        /// <summary>
        /// Remove DTMF Configuration
        /// </summary>
        Task<RemoveDtmfConfigurationResponseInfo> RemoveDtmfConfigurationAsync(DeviceConnectInfo deviceConnectInfo, string configurationId, CancellationToken ct);
    }
}
