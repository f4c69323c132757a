/*
 * Provides typed log calls for background jobs, setting lookups, log cleanup and resource usage.
 * Each partial method is an ILogger extension whose body is written by the LoggerMessage source
 * generator. The generator fills each template placeholder from the parameter with the matching
 * name.
 */
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.Configuration.Logging;

public static partial class LoggingExtensions
{
    [LoggerMessage(Level = LogLevel.Information, Message = "{JobType} job started")]
    public static partial void LogStartBackgroundJob(this ILogger logger, string jobType);

    /// <summary>
    /// Interval is an int, so only whole hours can be logged.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Information, Message = "Job will run with interval of {Interval} hours")]
    public static partial void LogJobInterval(this ILogger logger, int interval);

    [LoggerMessage(Level = LogLevel.Information, Message = "{Setting} found, using {Value}")]
    public static partial void LogFoundSetting(this ILogger logger, string setting, string value);

    [LoggerMessage(Level = LogLevel.Information, Message = "Successfully deleted {AmountDeleted} logs older than {CutoffDate}.")]
    public static partial void LogSuccessfulDelete(this ILogger logger, int amountDeleted, DateTime cutoffDate);

    [LoggerMessage(Level = LogLevel.Warning, Message = "{Setting} not set")]
    public static partial void LogUnsetSetting(this ILogger logger, string setting);
    
    /// <summary>
    /// The two values are printed side by side, for example ("30", "days") gives "Defaulting to 30
    /// days".
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "Defaulting to {DefaultValue} {Type}")]
    public static partial void LogDefaultSetting(this ILogger logger, string defaultValue, string type);
    
    [LoggerMessage(Level = LogLevel.Warning, Message = "{Setting} is unreadable")]
    public static partial void LogUnreadableSetting(this ILogger logger, string setting);
    
    /// <summary>
    /// The generator attaches the Exception parameter to the entry as its exception instead of
    /// using it in a placeholder, so only MethodName appears in the text.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Error, Message = "Something went wrong during {MethodName}")]
    public static partial void LogSomethingWentWrong(this ILogger logger, Exception ex, string methodName);

    [LoggerMessage(Level = LogLevel.Information, Message = "Total CPU usage: {ProcessorUsage}%")]
    public static partial void LogProcesserUsage(this ILogger logger, double processorUsage);

    [LoggerMessage(Level = LogLevel.Information, Message = "Total .NET memory {TotalUsageInMb} MB")]
    public static partial void LogMemoryUsage(this ILogger logger, double totalUsageInMb);
}
