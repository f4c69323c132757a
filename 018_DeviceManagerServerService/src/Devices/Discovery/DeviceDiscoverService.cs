/*
 * Runs a Bonjour device search that stops once no device has been reported for a configured quiet
 * period, sending filtered devices to the job progress as they arrive. The event handler stamps
 * the last-report time that the polling loop checks. It also sets aside devices reporting a fixed
 * default IPv4 address; these are resolved after the search task ends, before the full list is
 * written as the final result.
 */
using Axis.DeviceDiscovery.Bonjour;

using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.DeviceDiscover;
using DeviceManagerServer.Service.Job;

using Microsoft.Extensions.Configuration;

using System.Collections.Concurrent;
using System.Net;

namespace DeviceManagerServer.Service.Devices.Discovery;

public class DeviceDiscoverService(
    IDiscoverDevices discoveryService,
    IConfiguration configuration,
    ISubnetService subnetService)
    : IDeviceDiscoverService
{
    private readonly ConcurrentBag<DiscoveredDevice> discoveredDevices = new();
    private DateTime lastFound;
    private readonly IPAddress defaultIpAddress = IPAddress.Parse("192.168.0.90");
    private readonly ConcurrentBag<DeviceInfoEventArgs> deviceInfoArgsWithDefaultIpAddress = new();

    public async ValueTask StartDiscoverAsync(SearchFilters searchFilters, IJobProgress progress, CancellationToken ct)
    {
        // Quiet period in seconds, which is 5 when the DiscoverTimeout setting is absent.
        var discoverTimeoutSeconds = configuration.GetValue("DiscoverTimeout", 5);
        var notFoundCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(ct);
        lastFound = DateTime.Now;
        discoveryService.OnDeviceInfo += OnDeviceFound(searchFilters, progress);
        var discoverTask = discoveryService.GetDevicesAsync(notFoundCancellationSource.Token);
        while (!notFoundCancellationSource.Token.IsCancellationRequested)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(discoverTimeoutSeconds), notFoundCancellationSource.Token);
                // Example with 5 seconds: the search starts at t=0 and the last report arrives at
                // t=3. The check at t=5 sees a recent report and continues; the check at t=10
                // finds it older than 5 s and cancels, which also ends the search task's token.
                if (lastFound < DateTime.Now.AddSeconds(-discoverTimeoutSeconds))
                {
                    await notFoundCancellationSource.CancelAsync();
                }
            }
            catch (OperationCanceledException)
            {
                //do nothing - canceled on timeout
            }
        }
        await discoverTask;
        ProcessDeviceInfoWithDefaultIpAddress(progress);

        progress.WriteResult(discoveredDevices.ToList());
    }

    private EventHandler<DeviceInfoEventArgs> OnDeviceFound(SearchFilters searchFilters, IJobProgress progress)
        => (_, deviceInfoArgs) =>
        {
            // Updated even for reports that are then filtered out, so any report keeps the search
            // running.
            lastFound = DateTime.Now;
            if (!ShouldDeviceInfoBeConsidered(deviceInfoArgs, searchFilters))
            {
                return;
            }
            if (deviceInfoArgs.Device.IpV4Address != null && deviceInfoArgs.Device.IpV4Address.Equals(defaultIpAddress))
            {
                deviceInfoArgsWithDefaultIpAddress.Add(deviceInfoArgs);
                return;
            }
            ProcessDiscoveredDevice(deviceInfoArgs.Device.ToDiscoveredDevice(), progress);
        };

    private void ProcessDeviceInfoWithDefaultIpAddress(IJobProgress progress)
    {
        if (deviceInfoArgsWithDefaultIpAddress.IsEmpty)
        {
            return;
        }
        // The shared address is kept only when exactly one device reports it and it falls in a
        // local subnet; for example, if two devices report it, both get an empty IpAddress.
        var treatDefaultIpAsValid = deviceInfoArgsWithDefaultIpAddress.Count == 1 &&
            subnetService.IsIpv4AddressWithinASubnet(defaultIpAddress);
        foreach (var discoveredDevice in deviceInfoArgsWithDefaultIpAddress.Select(x =>
        {
            var discoveredDevice = x.Device.ToDiscoveredDevice();
            return treatDefaultIpAsValid ? discoveredDevice : discoveredDevice with { IpAddress = string.Empty };
        }))
        {
            ProcessDiscoveredDevice(discoveredDevice, progress);
        }
    }

    private static bool ShouldDeviceInfoBeConsidered(DeviceInfoEventArgs deviceInfoArgs, SearchFilters searchFilters)
    {
        // Reports flagged as not new are dropped. So are addresses outside the search range and,
        // when a MAC filter is given, any MAC that differs, even only in letter case.
        if (!deviceInfoArgs.IsNew)
        {
            return false;
        }
        if (!searchFilters.IsIpAddressInsideSearchBracket(deviceInfoArgs.Device.IpV4Address))
        {
            return false;
        }
        if (searchFilters.MacAddress != null &&
            !searchFilters.MacAddress.Equals(deviceInfoArgs.Device.MacAddress, StringComparison.Ordinal))
        {
            return false;
        }
        return true;
    }

    private void ProcessDiscoveredDevice(DiscoveredDevice discoveredDevice, IJobProgress progress)
    {
        discoveredDevices.Add(discoveredDevice);
        // Progress stays at a fixed 50 for each device, and the partial result is a snapshot of
        // everything found so far.
        progress.WriteProgress(50);
        progress.WritePartialResult(discoveredDevices.ToList());
    }
}
