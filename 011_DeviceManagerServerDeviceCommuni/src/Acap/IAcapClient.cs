using DeviceManagerServer.Domain.Acap;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Acap;

/// <summary>
/// A client for the device "http api" interface /axis-cgi/applications
/// </summary>
public interface IAcapClient
{
    /// <summary>
    /// Checks whether the device supports "http api" Acaps endpoint.
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>True if the device supports the Acap endpoint, false otherwise.</returns>
    Task<bool> IsAcapListSupportedAsync(ConnectInfo connectInfo, CancellationToken ct);

    /// <summary>
    /// Gets a list of installed Acaps from the device.
    /// Endpoint: "/axis-cgi/applications/list.cgi".
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>An enumerable collection of installed Acaps.</returns>
    Task<IEnumerable<Domain.Acap.Acap>> GetInstalledAcapAsync(ConnectInfo connectInfo, CancellationToken ct);

    /// <summary>
    /// Installs an Acap on the device by uploading an .eap file.
    /// Reference: AXIS OS API Reference - /axis-cgi/applications/upload.cgi
    /// </summary>
    /// <remarks>
    /// Request: multipart/form-data POST containing the "file" field with the eap.
    /// Response: Plain text. If the response body contains a numeric code, the upload
    /// was rejected by the device. Known codes are:
    /// 1 = package is missing, 2 = name mismatch, 3 = no permission, 5 = memory error,
    /// 10 = architecture error, 12 = signing key error, 13 = minimum firmware not met,
    /// 14 = maximum firmware exceeded, 15 = license missing/not activated,
    /// 27 = duplicate app, 29 = partial failure (app uploaded but not autostarted).
    /// An unknown code is considered an unhandled exception and thrown.
    /// </remarks>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="acapFile">The .eap file to install.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>An <see cref="UploadResult"/> describing success or the failure reason.</returns>
    Task<UploadResult> UploadAcapAsync(ConnectInfo connectInfo, FileInfo acapFile, CancellationToken ct);

    /// <summary>
    /// Uninstalls an Acap from the device.
    /// Endpoint: "/axis-cgi/applications/control.cgi"
    /// Method: "action=remove&package={acapName}"
    /// </summary>
    /// <param name="connectInfo">Device connection information containing URI and credentials.</param>
    /// <param name="acapName">Package name of the Acap/app to remove.</param>
    /// <param name="ct">The cancellation token used to cancel the request.</param>
    /// <returns>The uninstall result.</returns>
    Task<UninstallResult> UninstallAcapAsync(ConnectInfo connectInfo, string acapName, CancellationToken ct);
}
