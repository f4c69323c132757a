using System.Net;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// Result of SetDTMFConfiguration with the id of the configuration set.
    /// </summary>
    public class SetDtmfConfigurationResponseInfo : ResponseInfo
    {
        public SetDtmfConfigurationResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid, string dtmfConfigurationId)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
            DtmfConfigurationId = dtmfConfigurationId;
        }

        public string DtmfConfigurationId { get; }
    }
}
