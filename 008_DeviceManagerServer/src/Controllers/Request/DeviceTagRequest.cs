/*
 * A required tag name of 1 to 255 characters plus device ids, empty by default.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DeviceManagerServer.Controllers.Request;

public class DeviceTagRequest
{
    [StringLength(255, MinimumLength = 1)]
    [Required]
    public required string Name { get; set; }
    public List<int> DeviceIds { get; set; } = [];
}
