/*
 * Declares ILogger extension methods with fixed templates and levels, whose bodies the
 * LoggerMessage source generator writes at build time, so callers log without building message
 * strings. Template placeholders are bound to the method parameters by name.
 */
namespace DeviceManagerServer.Service;

using System;
using DeviceManagerServer.DeviceCommunication;
using Microsoft.Extensions.Logging;

public static partial class LoggingExtensions
{
    /// <summary>
    /// The Exception parameter is not a placeholder: the generator hands it to the logger as the
    /// entry's exception, so its stack trace travels with the record while only MethodName fills
    /// the template.
    /// </summary>
    [LoggerMessage(LogLevel.Error, "Something went wrong during {MethodName}")]
    public static partial void LogSomethingWentWrong(this ILogger logger, Exception ex, string methodName);

    [LoggerMessage(LogLevel.Warning, "Job handling {jobType} encountered an expected error: {message}")]
    public static partial void LogExpectedJobError(this ILogger logger, string jobType, string message);

    [LoggerMessage(LogLevel.Warning, "Device#{deviceId} could not complete {operation}")]
    public static partial void LogDeviceOperationFailed(this ILogger logger, int deviceId, string operation);

    [LoggerMessage(LogLevel.Information, "{JobType} job started")]
    public static partial void LogStartBackgroundJob(this ILogger logger, string jobType);

    [LoggerMessage(LogLevel.Information, "Job will run with interval of {Interval} hours")]
    public static partial void LogJobInterval(this ILogger logger, int interval);

    [LoggerMessage(LogLevel.Information, "{Setting} found, using {Value}")]
    public static partial void LogFoundSetting(this ILogger logger, string setting, string value);

    /// <summary>
    /// This overload differs from the one above only in the type of Value, so integer settings are
    /// logged without first being converted to text; both share one template and level.
    /// </summary>
    [LoggerMessage(LogLevel.Information, "{Setting} found, using {Value}")]
    public static partial void LogFoundSetting(this ILogger logger, string setting, int value);

    [LoggerMessage(LogLevel.Information, "Successfully deleted {AmountDeleted} logs older than {CutoffDate}.")]
    public static partial void LogSuccessfulDelete(this ILogger logger, int amountDeleted, DateTime cutoffDate);


    [LoggerMessage(LogLevel.Warning, "{Setting} not set")]
    public static partial void LogUnsetSetting(this ILogger logger, string setting);

    /// <summary>
    /// Type follows the value as plain words, so LogDefaultSetting(24, "hours") renders "Defaulting
    /// to 24 hours".
    /// </summary>
    [LoggerMessage(LogLevel.Warning, "Defaulting to {DefaultValue} {Type}")]
    public static partial void LogDefaultSetting(this ILogger logger, string defaultValue, string type);

    [LoggerMessage(LogLevel.Warning, "Defaulting to {DefaultValue} {Type}")]
    public static partial void LogDefaultSetting(this ILogger logger, int defaultValue, string type);

    [LoggerMessage(LogLevel.Warning, "{Setting} is unreadable")]
    public static partial void LogUnreadableSetting(this ILogger logger, string setting);
    
    /// <summary>
    /// Critical is the highest level below None, so this entry passes any minimum-level filter
    /// except one set to None.
    /// </summary>
    [LoggerMessage(LogLevel.Critical, "PostJobTask has been created incorrectly. Use Task.Run instead of new Task()")]
    public static partial void LogPostJobTaskCreatedIncorrectly(this ILogger logger);

    [LoggerMessage(LogLevel.Error, "Certificate Authority is not configured")]
    public static partial void LogCertificateAuthorityNotConfigured(this ILogger logger);
}
