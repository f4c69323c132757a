/*
 * Carries the result of config discovery: HTTP status, reason and validity, plus capability flags,
 * which are zero when the request failed. Unlike the other results, the flags can be reassigned
 * later.
 */
using System.Net;

namespace DeviceCommunication.Service.ApiDiscovery
{
    public class GetConfigDiscoveryResponse : ResponseInfo
    {
        public GetConfigDiscoveryResponse(
            HttpStatusCode httpStatusCode, 
            string reasonPhrase, 
            bool isValid,
            Capabilities capabilities) : base(httpStatusCode, reasonPhrase, isValid)
        {
            Capabilities = capabilities;
        }
        
        public Capabilities Capabilities { get; set; }
    }
}
