using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of SetSIPAccount with the id of the account set.
    /// </summary>
    public class SetSipAccountResponseInfo : ResponseInfo
    {
        public SetSipAccountResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid, string sipAccountId)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
            SipAccountId = sipAccountId;
        }

        public string SipAccountId { get; }
    }
}
