/*
 * Declares the add-device job, which takes connection info and credentials and reports through
 * IJobProgress.
 */
using System.Net;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.Devices.Add;

public interface IAddDeviceService
{
    ValueTask AddDeviceAsync(ConnectInfo connectInfo,  NetworkCredential networkCredential, IJobProgress progress, CancellationToken ct);
}
