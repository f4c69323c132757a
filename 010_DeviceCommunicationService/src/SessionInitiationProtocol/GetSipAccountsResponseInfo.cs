/*
 * Result of the SIP account listing, adding to ResponseInfo the accounts the device reported.
 */
using System.Collections.Generic;
using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of GetSIPAccounts with every account listed.
    /// </summary>
    public class GetSipAccountsResponseInfo : ResponseInfo
    {
        public GetSipAccountsResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid, List<SipAccountData> sipAccounts)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
            SipAccounts = sipAccounts;
        }

        /// <summary>
        /// Null when the call failed, since SipApi reads no reply then.
        /// </summary>
        public List<SipAccountData> SipAccounts { get; }
    }
}
