/*
 * Converts between domain time settings and the key/value parameters a device's parameter CGI
 * uses. The ToDeviceParameters overloads build outgoing sets for an NTP server or a POSIX
 * timezone. The Try methods read parsed parameters back and return false when a value is missing
 * or unusable. The string overload turns a raw response body into parameters line by line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceManagerServer.Domain.DateAndTime;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.DeviceCommunication.Service.Param;

namespace DeviceManagerServer.DeviceCommunication.Service;

public static class CgiConverters
{
    /// <summary>
    /// This is the enabling counterpart of CgiConstants.ParametersToDisableNtpServer. It uses the
    /// same three keys, with sync source "NTP" and the given address.
    /// </summary>
    public static IEnumerable<DeviceParameter> ToDeviceParameters(this NtpServerAddress ntpServerAddress)
    {
        return new[]
        {
            new DeviceParameter(ParamLabel.SyncSource, "NTP"),
            new DeviceParameter(ParamLabel.TimeDhcp, "no"),
            new DeviceParameter(ParamLabel.NtpServer, ntpServerAddress.Value)
        };
    }

    public static IEnumerable<DeviceParameter> ToDeviceParameters(this PosixTimezone posixTimeZone)
    {
        return new[]
        {
            new DeviceParameter(ParamLabel.PosixTimeZone, posixTimeZone.Value)
        };
    }

    /// <summary>
    /// Reads the RootDstEnabled key. A value of "yes" or "no", in any case, returns true with the
    /// matching flag. A missing key or any other value returns false with dstEnabled set to false.
    /// </summary>
    public static bool TryConvertToDstEnabled(
        this IEnumerable<DeviceParameter> parameters,
        out bool dstEnabled)
    {
        var dstEnabledCgi = parameters.FirstOrDefault(x => x.Key == ParamLabel.RootDstEnabled)?.Value;
        if (dstEnabledCgi == null)
        {
            dstEnabled = false;
            return false;
        }

        if (dstEnabledCgi.Equals("yes", System.StringComparison.OrdinalIgnoreCase))
        {
            dstEnabled = true;
            return true;
        }

        if (dstEnabledCgi.Equals("no", System.StringComparison.OrdinalIgnoreCase))
        {
            dstEnabled = false;
            return true;
        }

        dstEnabled = false;
        return false;
    }

    public static bool TryConvertToNtpServerAddress(
        this IReadOnlyCollection<DeviceParameter> parameters,
        out NtpServerAddress ntpServerAddress)
    {
        var syncSource = parameters.FirstOrDefault(x => x.Key == ParamLabel.RootSyncSource)?.Value;
        var ntpServer = parameters.FirstOrDefault(x => x.Key == ParamLabel.RootNtpServer)?.Value;

        if (syncSource == null || ntpServer == null)
        {
            ntpServerAddress = null;
            return false;
        }

        if (syncSource == "None" || ntpServer == "0.0.0.0")
        {
            ntpServerAddress = null;
            return false;
        }

        ntpServerAddress = new NtpServerAddress(ntpServer);
        return true;
    }

    public static IEnumerable<DeviceParameter> ToDeviceParameters(this string responseBody)
    {
        var lines = responseBody
            .Split("\n")
            .Where(x => x.AsSpan().Count('=') == 1)
            .Select(x => x.Trim());

        var result = new List<DeviceParameter>();
        foreach (var line in lines)
        {
            var values = line.Split('=');
            result.Add(new DeviceParameter(values[0], values[1]));
        }

        return result;
    }
}
