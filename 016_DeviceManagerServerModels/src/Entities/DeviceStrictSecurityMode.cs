/*
 * Entity linking a device, by id and navigation, to an optional strict security mode flag.
 */
namespace DeviceManagerServer.Models.Entities;

public class DeviceStrictSecurityMode
{
    public int DeviceId { get; set; }
    public bool? IsEnabled { get; set; }

    public virtual Device Device { get; set; } = null!;
}
