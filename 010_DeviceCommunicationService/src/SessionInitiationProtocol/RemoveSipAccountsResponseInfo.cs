/*
 * Adds nothing to ResponseInfo: removing a SIP account reports only status, reason and validity,
 * with no data read back.
 */
using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of RemoveSIPAccount.
    /// </summary>
    public class RemoveSipAccountsResponseInfo : ResponseInfo
    {
        public RemoveSipAccountsResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
        }
    }
}
