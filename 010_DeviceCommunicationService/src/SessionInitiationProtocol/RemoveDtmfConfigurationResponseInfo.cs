/*
 * Adds nothing to ResponseInfo: removing a DTMF configuration reports only status, reason and
 * validity, with no data read back.
 */
using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of RemoveDTMFConfiguration.
    /// </summary>
    public class RemoveDtmfConfigurationResponseInfo : ResponseInfo
    {
        public RemoveDtmfConfigurationResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
        }
    }
}
