/*
 * Registers a reachable device. The supplied credential is cached under the URI host, and a
 * handler chosen for the device creates the device's first user if the device needs it. Device and
 * network properties are then read through that handler, and a device record with encrypted
 * credentials is stored unless its MAC address is already known. Outcomes go to the job progress
 * rather than being returned. Each handled failure writes an error and removes the cached
 * credential, so only a completed add leaves the credential cached until it expires.
 */
using System.Net;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Encryption;
using DeviceManagerServer.Service.Devices.Communication;
using DeviceManagerServer.Service.Job;
using Microsoft.Extensions.Caching.Memory;

namespace DeviceManagerServer.Service.Devices.Add;

/// <summary>
/// Holds no per-call state apart from the shared cache entry options, so each AddDeviceAsync call
/// works only with its own arguments and the injected services.
/// </summary>
public class AddDeviceService(
    IAddDeviceHandlerFactory handlerFactory,
    IDeviceCredentialMemoryCache deviceCredentialMemoryCache,
    IStringEncryption encryptor,
    IDeviceRepository deviceRepository)
    : IAddDeviceService
{
    private IAddDeviceHandlerFactory addDeviceHandlerFactory = handlerFactory;
    private IDeviceCredentialMemoryCache credentialCache = deviceCredentialMemoryCache;
    private IStringEncryption stringEncryption = encryptor;
    private IDeviceRepository repository = deviceRepository;
    /// <summary>
    /// An entry lapses after one minute without access, and in any case ten minutes after it was
    /// last set.
    /// </summary>
    private readonly MemoryCacheEntryOptions memoryCacheEntryOptions = new()
        { SlidingExpiration = TimeSpan.FromMinutes(1), AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(10) };

    public async ValueTask AddDeviceAsync(ConnectInfo connectInfo, NetworkCredential networkCredential,
        IJobProgress progress, CancellationToken ct)
    {
        // The credential is cached before the factory is called, keyed by host alone, so the URI
        // scheme and port play no part in the key.
        credentialCache.Set(connectInfo.Uri.Host, networkCredential, memoryCacheEntryOptions);
        var addDeviceHandler = await addDeviceHandlerFactory.CreateAddDeviceHandlerAsync(connectInfo, ct);
        // When the factory returns no handler for the device, the failure is reported as
        // device-not-found.
        if (addDeviceHandler == null)
        {
            credentialCache.Remove(connectInfo.Uri.Host);
            progress.WriteError(progress.ErrorDescriber.DeviceNotFoundError(connectInfo.Uri));
            return;
        }

        // A new user is created from the supplied credential only when the device reports that it
        // needs setup; other exceptions from these calls are not caught here.
        if (await addDeviceHandler.IsSetupRequiredAsync(connectInfo, ct))
        {
            try
            {
                await addDeviceHandler.SetupInitialDeviceUserAsync(connectInfo, networkCredential, ct);
            }
            catch (DeviceCommunication.Infrastructure.DeviceCommunicationException e)
            {
                credentialCache.Remove(connectInfo.Uri.Host);
                progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message,
                    e.ErrorCode!.Value));
                return;
            }
        }

        // Setting the entry again restarts both expiration windows before the property reads
        // begin.
        credentialCache.Set(connectInfo.Uri.Host, networkCredential, memoryCacheEntryOptions);
        DeviceProperties deviceProperties;
        NetworkProperties networkProperties;
        try
        {
            // Network properties are read only after the device properties succeed. An
            // ArgumentException, such as the one ClassicAddDeviceHandler throws for a missing
            // basic-property response, becomes an unexpected-response error.
            deviceProperties = await addDeviceHandler.GetDevicePropertiesAsync(connectInfo, ct);
            networkProperties = await addDeviceHandler.GetNetworkPropertiesAsync(connectInfo, ct);
        }
        catch (DeviceCommunication.Infrastructure.DeviceCommunicationException e)
        {
            credentialCache.Remove(connectInfo.Uri.Host);
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message,
                e.ErrorCode!.Value));
            return;
        }
        catch (ArgumentException e)
        {
            credentialCache.Remove(connectInfo.Uri.Host);
            progress.WriteError(progress.ErrorDescriber.UnexpectedDeviceResponseError(connectInfo.Uri.Host, e.Message));
            return;
        }

        // The duplicate check queries the repository by MAC address, and any returned device stops
        // the add before anything is written.
        var existingDevices = await repository.GetAsync(deviceProperties.BasicProperties.Macaddress, null, null, []);
        if (existingDevices.Any())
        {
            credentialCache.Remove(connectInfo.Uri.Host);
            progress.WriteError(progress.ErrorDescriber.DeviceAlreadyExistsError(deviceProperties
                .BasicProperties.Macaddress));
            return;
        }

        // The result carries the device id and MAC address read from the entity after it has been
        // added.
        var device = GenerateDevice(connectInfo, networkCredential, deviceProperties, networkProperties);
        await repository.AddAsync(device);
        progress.WriteResult(new AddDeviceResponse(device.DeviceId, device.Macaddress));
    }

    private Device GenerateDevice(ConnectInfo connectInfo, NetworkCredential networkCredential,
        DeviceProperties deviceProperties, NetworkProperties networkProperties)
    {
        // If either prefix length fails to convert, both masks fall back to empty strings, while
        // the raw prefix lengths are still stored below.
        string staticSubnetMask, currentSubnetMask;
        try
        {
            staticSubnetMask = networkProperties.StaticPrefixLength.ToSubnetMask();
            currentSubnetMask = networkProperties.CurrentPrefixLength.ToSubnetMask();
        }
        catch (ArgumentException)
        {
            staticSubnetMask = "";
            currentSubnetMask = "";
        }

        // The single URI port fills both the HTTPS and HTTP port fields, the user name and
        // password are stored only in encrypted form, and ApiMode is always 0.
        return new Device
        {
            Address = connectInfo.Uri.Host,
            HttpsPort = connectInfo.Uri.Port,
            HttpPort = connectInfo.Uri.Port,
            Macaddress = deviceProperties.BasicProperties.Macaddress,
            DeviceUsername = stringEncryption.Encrypt(networkCredential.UserName),
            DevicePassword = stringEncryption.Encrypt(networkCredential.Password),
            ProductType = deviceProperties.BasicProperties.ProductType,
            Model = deviceProperties.BasicProperties.Model,
            FirmwareVersion = deviceProperties.BasicProperties.FirmwareVersion.ToString(),
            ApiMode = 0,
            SecurityMode = (int)deviceProperties.SecurityMode,
            Manufacturer = deviceProperties.BasicProperties.Manufacturer,
            DeviceNetworkSetting = new DeviceNetworkSetting
            {
                IsUsingDhcp = networkProperties.IsUsingDhcp,
                StaticIpAddress = networkProperties.StaticIpAddress,
                StaticSubnetMask = staticSubnetMask,
                StaticPrefixLength = networkProperties.StaticPrefixLength.Length,
                StaticDefaultRouter = networkProperties.StaticDefaultRouter,
                CurrentIpAddress = networkProperties.CurrentIpAddress,
                CurrentSubnetMask = currentSubnetMask,
                CurrentPrefixLength = networkProperties.CurrentPrefixLength.Length,
                CurrentDefaultRouter = networkProperties.CurrentDefaultRouter
            },
            VapixProperty = new VapixProperty
            {
                HardwareId = deviceProperties.BasicProperties.HardwareId,
            },
        };
    }
}
