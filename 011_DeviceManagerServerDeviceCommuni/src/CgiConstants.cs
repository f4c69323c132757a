/*
 * Holds fixed parameter sets that turn NTP time sync off and switch daylight saving on or off.
 * Each set is ready to send to a device as one update.
 */
using System.Collections.Generic;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Service.Param;

namespace DeviceManagerServer.DeviceCommunication.Service;

public static class CgiConstants
{
    /// <summary>
    /// NTP is disabled with a sync source of "None", DHCP time turned off and a zeroed server
    /// address. Each access builds a new array, so callers never share one instance.
    /// </summary>
    public static IEnumerable<DeviceParameter> ParametersToDisableNtpServer => new[]
    {
        new DeviceParameter(ParamLabel.SyncSource, "None"),
        new DeviceParameter(ParamLabel.TimeDhcp, "no"),
        new DeviceParameter(ParamLabel.NtpServer, "0.0.0.0")
    };

    public static IEnumerable<DeviceParameter> ParametersToEnableDaylightSaving => new[]
    {
        new DeviceParameter(ParamLabel.DstEnabled, "yes")
    };

    public static IEnumerable<DeviceParameter> ParametersToDisableDaylightSaving => new[]
    {
        new DeviceParameter(ParamLabel.DstEnabled, "no")
    };
}
