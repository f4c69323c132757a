/*
 * Nullable id, credentials, address and port for a device update; a client may send any subset of
 * them.
 */
using System.ComponentModel.DataAnnotations;

namespace DeviceManagerServer.Controllers.Request
{
    public sealed class DeviceUpdateRequest
    {
        public int? DeviceId { get; set; }
        public string? DeviceUsername { get; set; }
        public string? DevicePassword { get; set; }
        public string? Address { get; set; }
        public int? Port { get; set; }    

    }
}
