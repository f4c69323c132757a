/*
 * Records which trigger features a device supports and copies the id and three flags onto a
 * TriggerCapability entity. The flags are plain bools, so an omitted one maps to false.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class TriggerCapabilityRequest
{
    public int DeviceId { get; set; }
    public bool HasCrossLine { get; set; }
    public bool HasDeviceEventSupport { get; set; }
    public bool HasTampering { get; set; }
}

public static class TriggerCapabilityRequestExtensions
{
    public static TriggerCapability ToTriggerCapability(this TriggerCapabilityRequest request)
    {
        return new TriggerCapability
        {
            DeviceId = request.DeviceId,
            HasCrossLine = request.HasCrossLine,
            HasDeviceEventSupport = request.HasDeviceEventSupport,
            HasTampering = request.HasTampering
        };
    }
}
