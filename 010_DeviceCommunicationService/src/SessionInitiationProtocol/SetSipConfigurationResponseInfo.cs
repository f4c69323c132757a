/*
 * Adds nothing to ResponseInfo: setting the SIP configuration reports only status, reason and
 * validity, with no data read back.
 */
using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of SetSIPConfiguration.
    /// </summary>
    public class SetSipConfigurationResponseInfo : ResponseInfo
    {
        public SetSipConfigurationResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
        }
    }
}
