/*
 * Request body carrying a required list of device ids to act on.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceManagerServer.Controllers.Request;

public class DeviceListRequest
{
    [Required]
    public required List<int> DeviceIds { get; set; }
}
