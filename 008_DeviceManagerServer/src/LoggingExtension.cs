/*
 * Declares logging extension methods whose bodies come from the LoggerMessage attribute, each with
 * a fixed level and message template; the migration code uses the last three.
 */
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer;

public static partial class LoggingExtension
{
    /// <summary>
    /// The placeholders are filled from the host and fileName parameters.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Information, Message = "{host} attempted to upload {fileName}.")]
    public static partial void LogFileUploadAttempt(this ILogger logger, string host, string fileName);

    /// <summary>
    /// The exception is attached to the log entry rather than placed in the message text.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Error, Message = "CA settings migration failed. Certificate data is kept so the user can retry with passphrase or re-upload.")]
    public static partial void LogCaSettingsMigrationFailed(this ILogger logger, Exception exception);

    /// <summary>
    /// Logged only after the PKCS#12 bytes were written, with the path of the written file.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "CA certificate load failed. Raw PKCS12 bytes were stored at {filePath} for manual re-import.")]
    public static partial void LogCertificateLoadingFailed(this ILogger logger, string filePath);

    [LoggerMessage(Level = LogLevel.Warning, Message = "CA certificate load failed and dumping PKCS#12 to recovery path also failed.")]
    public static partial void LogCertificateDumpFailed(this ILogger logger, Exception exception);
}
