using DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

namespace DeviceCommunication.Service.SessionInitiationProtocol
{
    /// <summary>
    /// SIP settings as sent to and read from the device.
    /// </summary>
    public class SipConfigurationData
    {
        public SipConfigurationJson SipConfiguration { get; set; }
    }
}
