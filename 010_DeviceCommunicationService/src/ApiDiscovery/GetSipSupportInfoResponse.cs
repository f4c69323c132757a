using System.Net.Http;

namespace DeviceCommunication.Service.ApiDiscovery
{
    /// <summary>
    /// Result of the call-service capability query; IsSipSupported is false whenever the request or
    /// parse failed.
    /// </summary>
    public class GetSipSupportInfoResponse : ResponseInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpResponseMessage">The HTTP response</param>
        /// <param name="isValid">If JSON could be parsed and data is valid</param>
        /// <param name="isSipSupported">If camera is Sip Capable</param>
        public GetSipSupportInfoResponse(HttpResponseMessage httpResponseMessage, bool isValid, bool isSipSupported)
            : base(httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase, isValid)
        {
            IsSipSupported = isSipSupported;
        }

        /// <summary>
        /// If the sip is supported or not
        /// </summary>
        public bool IsSipSupported { get; }
    }
}
