/*
 * Runs ACAP jobs against one device: listing installed ACAPs, uploading a package file, and
 * uninstalling one by name. Each public method first resolves the device's ConnectInfo through
 * GetConnectInfoAsync. That helper writes its own error to the job progress and returns null, so
 * callers just return. Listing and uninstalling then ask the client whether the device supports
 * the ACAP list before going further. Nothing is returned: every path that does not throw ends by
 * writing one result or one error to IJobProgress, with client result codes and selected
 * exceptions turned into describer errors.
 */
using DeviceManagerServer.Domain.Acap;
using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Domain.Job;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Acap;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Job;

namespace DeviceManagerServer.Service.Acap;

public class AcapService : IAcapService
{
    /// <summary>
    /// Source of the device's connection details; it is the only repository used here, and only
    /// through GetConnectInfoAsync.
    /// </summary>
    private readonly IDeviceRepository _deviceRepository;
    /// <summary>
    /// Performs every device-side call: the support check, listing, upload and uninstall.
    /// </summary>
    private readonly IAcapClient _acapClient;

    public AcapService(IDeviceRepository deviceRepository,
        IAcapClient acapClient)
    {
        _deviceRepository = deviceRepository;
        _acapClient = acapClient;
    }

    /// <summary>
    /// On success the result written to progress is the enumerable of installed ACAPs as returned
    /// by the client.
    /// </summary>
    public async ValueTask ListInstalledAcapAsync(DeviceId deviceId, IJobProgress progress, CancellationToken ct)
    {
        var connectInfo = await GetConnectInfoAsync(deviceId, progress);
        if (connectInfo == null)
        {
            return;
        }

        // This gate runs before any list call, so a device without ACAP list support gets a
        // NoSupportError naming its host and this method, and the client is not asked for the
        // list.
        if (!await _acapClient.IsAcapListSupportedAsync(connectInfo, ct))
        {
            progress.WriteError(progress.ErrorDescriber.NoSupportError(connectInfo.Uri.Host,
                nameof(ListInstalledAcapAsync)));
            return;
        }

        IEnumerable<Domain.Acap.Acap> installedAcap;
        try
        {
            // Only malformed responses and communication failures are caught below; any other
            // exception from the client escapes to the caller with nothing written to progress.
            installedAcap = await _acapClient.GetInstalledAcapAsync(connectInfo, ct);
        }
        catch (MalformedResponseException e)
        {
            // A response the client could not parse is reported as an unexpected device response,
            // keyed by host and the exception message.
            progress.WriteError(
                progress.ErrorDescriber.UnexpectedDeviceResponseError(connectInfo.Uri.Host, e.Message));
            return;
        }
        catch (DeviceCommunicationException e)
        {
            // Communication failures are reported with the device URI and error code.
            progress.WriteError(progress.ErrorDescriber.DeviceCommunicationError(connectInfo.Uri, e.Message,
                e.ErrorCode.Value));
            return;
        }
        
        // Reached only when the call succeeded, so this is the sole write on the success path.
        progress.WriteResult(installedAcap);
    }

    /// <summary>
    /// Unlike listing and uninstalling, installing does no support check; the upload is attempted
    /// as soon as connection info is found.
    /// </summary>
    public async ValueTask InstallAcapAsync(DeviceId deviceId, FileInfo acapFile, IJobProgress progress,
        CancellationToken ct)
    {
        var connectInfo = await GetConnectInfoAsync(deviceId, progress);
        if (connectInfo == null)
        {
            return;
        }

        UploadResult uploadResult;
        try
        {
            uploadResult = await _acapClient.UploadAcapAsync(connectInfo, acapFile, ct);
        }
        catch (ArgumentOutOfRangeException)
        {
            // An ArgumentOutOfRangeException from the upload is reported as the generic unknown
            // application error rather than rethrown.
            progress.WriteError(progress.ErrorDescriber.ApplicationUnknownError());
            return;
        }

        // Maps each upload outcome to one progress write: only Ok writes the boolean result true,
        // and every other case writes a matching describer error. UnknownError and any value not
        // listed both fall to the same unknown-application error, so a new enum member added later
        // would be reported that way until it gets its own case.
        switch (uploadResult)
        {
            case UploadResult.Ok:
                progress.WriteResult(true);
                break;
            case UploadResult.InvalidPackage:
                progress.WriteError(progress.ErrorDescriber.ApplicationInvalidPackageError());
                break;
            case UploadResult.MissingSignature:
                progress.WriteError(progress.ErrorDescriber.ApplicationVerificationFailedError());
                break;
            case UploadResult.TooLarge:
                progress.WriteError(progress.ErrorDescriber.ApplicationFileTooLargeError());
                break;
            case UploadResult.NotCompatible:
                progress.WriteError(progress.ErrorDescriber.ApplicationNotCompatibleError());
                break;
            case UploadResult.UnknownError:
                progress.WriteError(progress.ErrorDescriber.ApplicationUnknownError());
                break;
            case UploadResult.OtherUploadInProgress:
                progress.WriteError(progress.ErrorDescriber.ApplicationUploadInProgressError());
                break;
            case UploadResult.InvalidPermissions:
                progress.WriteError(progress.ErrorDescriber.ApplicationInsufficientPermissionsError());
                break;
            case UploadResult.AlreadyExists:
                progress.WriteError(progress.ErrorDescriber.ApplicationAlreadyExistsError());
                break;
            case UploadResult.Timeout:
                progress.WriteError(progress.ErrorDescriber.ApplicationTimeoutError());
                break;
            case UploadResult.UpgradeNotAllowed:
                progress.WriteError(progress.ErrorDescriber.ApplicationUpgradeNotAllowedError());
                break;
            case UploadResult.InvalidManifestOrConf:
                progress.WriteError(progress.ErrorDescriber.ApplicationInvalidManifestOrConfError());
                break;
            default:
                progress.WriteError(progress.ErrorDescriber.ApplicationUnknownError());
                break;
        }
    }

    /// <summary>
    /// Uses the same ACAP list support check as listing, so a device that cannot list ACAPs is
    /// never asked to uninstall one.
    /// </summary>
    public async ValueTask UninstallAcapAsync(DeviceId deviceId, string acapName, IJobProgress progress,
        CancellationToken ct)
    {
        var connectInfo = await GetConnectInfoAsync(deviceId, progress);
        if (connectInfo == null)
        {
            return;
        }

        if (!await _acapClient.IsAcapListSupportedAsync(connectInfo, ct))
        {
            progress.WriteError(progress.ErrorDescriber.NoSupportError(connectInfo.Uri.Host,
                nameof(UninstallAcapAsync)));
            return;
        }

        UninstallResult uninstallResult;
        try
        {
            uninstallResult = await _acapClient.UninstallAcapAsync(connectInfo, acapName, ct);
        }
        catch (ArgumentOutOfRangeException)
        {
            // As with install, an out-of-range argument from the client becomes the unknown
            // application error.
            progress.WriteError(progress.ErrorDescriber.ApplicationUnknownError());
            return;
        }

        // Uninstall has fewer distinct outcomes than upload; anything besides Ok, InvalidPackage,
        // ApplicationNotFound and Timeout is reported as the unknown application error.
        switch (uninstallResult)
        {
            case UninstallResult.Ok:
                progress.WriteResult(true);
                break;
            case UninstallResult.InvalidPackage:
                progress.WriteError(progress.ErrorDescriber.ApplicationInvalidPackageError());
                break;
            case UninstallResult.ApplicationNotFound:
                progress.WriteError(progress.ErrorDescriber.ApplicationNotFoundError());
                break;
            case UninstallResult.Timeout:
                progress.WriteError(progress.ErrorDescriber.ApplicationTimeoutError());
                break;
            default:
                progress.WriteError(progress.ErrorDescriber.ApplicationUnknownError());
                break;
        }
    }

    /// <summary>
    /// Returns null in two cases, each having already written a different error to progress: the
    /// repository threw ArgumentNullException, which is treated as missing credentials for the
    /// device, or it returned null, meaning the device is not in inventory. Callers must stop on
    /// null and must not write another error. Any other repository exception propagates.
    /// </summary>
    private async Task<ConnectInfo?> GetConnectInfoAsync(DeviceId deviceId, IJobProgress progress)
    {
        ConnectInfo? connectInfo = null;
        try
        {
            connectInfo = await _deviceRepository.GetConnectInfoAsync(deviceId);
        }
        catch (ArgumentNullException)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceMissingCredentialsError(deviceId));
            // connectInfo is still null here, so this returns null after the credentials error.
            return connectInfo;
        }

        // A null from the repository is read as the device not having been added to the inventory.
        if (connectInfo == null)
        {
            progress.WriteError(progress.ErrorDescriber.DeviceNotAddedToInventoryError());
        }

        return connectInfo;
    }
}
