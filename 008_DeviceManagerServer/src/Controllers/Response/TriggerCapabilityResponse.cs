/*
 * Reports which trigger kinds a device supports, as flags copied from a TriggerCapability entity
 * by the extension method.
 */
namespace DeviceManagerServer.Controllers.Response
{
    public class TriggerCapabilityResponse
    {
        public int DeviceId { get; set; }
        public bool HasCrossLine { get; set; }
        public bool HasDeviceEventSupport { get; set; }
        public bool HasTampering { get; set; }
    }

    public static class TriggerCapabilityResponseExtensions
    {
        /// <summary>
        /// Copies the device id and three capability flags into a new response; a null capability
        /// throws on first access.
        /// </summary>
        public static TriggerCapabilityResponse ToTriggerCapabilityResponse(this Models.Entities.TriggerCapability capability)
        {
            return new TriggerCapabilityResponse
            {
                DeviceId = capability.DeviceId,
                HasCrossLine = capability.HasCrossLine,
                HasDeviceEventSupport = capability.HasDeviceEventSupport,
                HasTampering = capability.HasTampering
            };
        }
    }
}
