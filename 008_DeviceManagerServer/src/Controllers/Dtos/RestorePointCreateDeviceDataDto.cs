/*
 * Three nested shapes describe restore points: a group with a timestamp, type and description
 * holds per-device entries, and each entry holds string data tagged with an integer plugin type.
 * Strings and lists start out empty rather than null.
 */
using System;
using System.Collections.Generic;
using DeviceManagerServer.Services.Entities;

namespace DeviceManagerServer.Controllers.Dtos;

public class RestorePointDataDto
{
    public int PluginType { get; set; }

    public string Data { get; set; } = string.Empty;
}

public class RestorePointDeviceDto
{
    public int Id { get; set; }

    public int DeviceId { get; set; }

    public string DeviceModel { get; set; } = string.Empty;

    public string FirmwareVersion { get; set; } = string.Empty;

    public List<RestorePointDataDto> PluginData { get; set; } = [];
}

public class RestorePointGroupDto
{
    public int Id { get; set; }

    public string GlobalId { get; set; } = string.Empty;

    public DateTime Timestamp { get; set; }

    public RestorePointGroupType Type { get; set; }

    public string Description { get; set; } = string.Empty;

    public List<RestorePointDeviceDto> RestorePointDeviceDtos { get; set; } = [];
}
