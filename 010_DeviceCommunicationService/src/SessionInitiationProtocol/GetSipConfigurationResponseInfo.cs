/*
 * Result of reading the SIP settings, adding to ResponseInfo the configuration the device
 * returned.
 */
using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of GetSIPConfiguration with the settings read.
    /// </summary>
    public class GetSipConfigurationResponseInfo : ResponseInfo
    {
        public GetSipConfigurationResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid, SipConfigurationData sipConfigurationData)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
            SipConfigurationData = sipConfigurationData;
        }

        /// <summary>
        /// Null when the device refused the call, because SipApi reads no reply on a failure
        /// status.
        /// </summary>
        public SipConfigurationData SipConfigurationData { get; }
    }
}
