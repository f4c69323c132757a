/*
 * Lifecycle dates for a device model, each null when unset, plus a list of replacement models that
 * starts empty rather than null.
 */
using System;
using System.Collections.Generic;

namespace DeviceManagerServer.Controllers.Dtos;

public class DeviceModelSupportInfoDto
{
    public DateTime? EndOfLife { get; set; }

    public DateTime? EndOfSupport { get; set; }

    public DateTime? EndOfSoftwareSupport { get; set; }

    public List<DeviceModelCoreInfoDto> Replacements { get; set; } = [];
}
