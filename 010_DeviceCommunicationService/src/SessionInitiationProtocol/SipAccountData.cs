using DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// One SIP user account as sent to and read from the device.
    /// </summary>
    public class SipAccountData
    {
        public SipAccountJson SipAccount { get; set; }
    }
}
