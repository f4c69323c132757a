/*
 * Declares source-generated logging methods as ILogger extensions; the LoggerMessage generator
 * supplies their bodies, so each call logs with a fixed level and template. Missing or invalid
 * device data is logged as Error, TLS and store lookups as Warning, and store removals as
 * Information.
 */
using DeviceManagerServer.Domain.Device;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.Repository;

public static partial class LoggingExtensions
{
    /// <summary>
    /// Used by SymmetricStringEncryption.Decrypt when the key file is absent.
    /// </summary>
    [LoggerMessage(LogLevel.Error, "{file} could not be found")]
    public static partial void LogFileNotFound(this ILogger logger, string file);

    [LoggerMessage(LogLevel.Error, "Username missing in database for {deviceId}.")]
    public static partial void LogUsernameMissing(this ILogger logger, DeviceId deviceId);

    [LoggerMessage(LogLevel.Error, "Password missing in database for {deviceId}.")]
    public static partial void LogPasswordMissing(this ILogger logger, DeviceId deviceId);

    /// <summary>
    /// This method and HttpsPortMissing have no Log prefix, unlike the others, so call sites must
    /// use these exact names.
    /// </summary>
    [LoggerMessage(LogLevel.Error, "HTTP port missing in database for {deviceId}.")]
    public static partial void HttpPortMissing(this ILogger logger, DeviceId deviceId);

    [LoggerMessage(LogLevel.Error, "HTTPS port missing in database for {deviceId}.")]
    public static partial void HttpsPortMissing(this ILogger logger, DeviceId deviceId);

    [LoggerMessage(LogLevel.Error, "Invalid address format \"{address}\" in database for {deviceId}.")]
    public static partial void InvalidAddressFormat(
        this ILogger logger,
        string address,
        DeviceId deviceId
    );

    [LoggerMessage(LogLevel.Warning, "TLS certificate invalid for address \"{address}\"")]
    public static partial void TlsCertificateInvalidForTargetDevice(
        this ILogger logger,
        string address
    );
    
    /// <summary>
    /// Template placeholders bind to parameters by name, so renaming a parameter requires renaming
    /// its placeholder.
    /// </summary>
    [LoggerMessage(LogLevel.Warning, "Certificate with thumbprint {thumbprint} could not be found in the store, cleaning from database")]
    public static partial void LogCertificateNotFoundInStore(this ILogger logger, string thumbprint);
    
    [LoggerMessage(LogLevel.Information, "Certificate in use, nothing removed from store")]
    public static partial void LogCertificateNotRemovedFromStore(this ILogger logger);

    [LoggerMessage(LogLevel.Information, "{amount} certificate(s) removed from store")]
    public static partial void LogCertificateRemovedFromStore(this ILogger logger, int amount);

}
