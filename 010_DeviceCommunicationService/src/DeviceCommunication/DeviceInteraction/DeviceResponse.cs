using System.Net.Http;

namespace DeviceCommunication.DeviceInteraction
{
    /// <summary>
    /// The device's HTTP response with its body read out; Body is null when the response has no content.
    /// </summary>
    public class DeviceResponse
    {
        public DeviceResponse(HttpResponseMessage httpResponseMessage, byte[] body)
        {
            HttpResponseMessage = httpResponseMessage;
            Body = body;
        }

        public HttpResponseMessage HttpResponseMessage { get; }
        public byte[] Body { get; }
    }
}
