/*
 * Sets up Serilog for the host: minimum levels for the ASP.NET Core and Entity Framework Core
 * sources are read from configuration, events are enriched with context, thread, process and a
 * fixed-width level name, and output goes asynchronously to a daily rolling file and, only when
 * isDebug is true, also to the console. GetLogLevel turns a configuration string into a Serilog
 * level and falls back to a default when the key is missing or the text is not recognised. The log
 * folder includes the assembly's three-part version, so each version writes to its own folder.
 */
using System;
using System.Globalization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace DeviceManagerServer.Configuration.Logging;

public static class ConfigureLogging
{
    public static IHostBuilder ConfigureSeriLog(this IHostBuilder hostBuilder, bool isDebug)
    {
        return hostBuilder.UseSerilog((context, configuration) =>
        {
            var microsoftAspNetCoreLevel = GetLogLevel(context.Configuration, "Logging:LogLevel:Microsoft.AspNetCore", LogEventLevel.Warning);
            var microsoftEntityFrameworkCoreLevel = GetLogLevel(context.Configuration, "Logging:LogLevel:Microsoft.EntityFrameworkCore", LogEventLevel.Warning);

            var version = typeof(Program).Assembly.GetName().Version ?? new Version(0, 0, 0, 0);
            // Serilog's rolling file sink adds the date stamp after the trailing hyphen, which
            // gives one file per day.
            var path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/Northwind Systems/Northwind Device Manager/" + version.ToString(3) + "/DebugLogs/Server/AdmService-.log";
            var logLevel = GetLogLevel(context.Configuration, "Logging:LogLevel:Default", LogEventLevel.Information);

            // The Migrations override is more specific than the Entity Framework Core one, so
            // migration events down to Debug pass whatever level is configured for their parent
            // namespace.
            var filterLogger = configuration.MinimumLevel.Override("Microsoft.AspNetCore", microsoftAspNetCoreLevel)
                .MinimumLevel.Override("Microsoft.EntityFrameworkCore", microsoftEntityFrameworkCoreLevel)
                .MinimumLevel.Override("Microsoft.EntityFrameworkCore.Migrations", LogEventLevel.Debug)

                // Set the custom log level property before Serilog formats the message
                .Enrich.FromLogContext().Enrich.WithThreadId().Enrich.WithProcessId().Enrich.With<CustomLevelEnricher>();

            if (isDebug)
            {
                filterLogger.WriteTo.Async(a =>
                    a.Console(formatProvider: CultureInfo.InvariantCulture, outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}"));
            }

            // Save logs to file for both debug and release
            // - To provide persistent debugging information for all builds "in the wild".
            var levelSwitch = new LoggingLevelSwitch(logLevel);
            // The level switch filters only this file sink. The size limit is 1024 * 1024 * 1024
            // bytes (1 GiB) per file, and only the newest 31 daily files are kept.
            filterLogger.WriteTo.Async(a =>
                a.File(
                    path: path,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss,fff} {CustomLevel} [{ProcessId}] [{ThreadId}] {SourceContext} {Message}{NewLine}{Exception}",
                    formatProvider: CultureInfo.InvariantCulture,
                    fileSizeLimitBytes: 1024 * 1024 * 1024,
                    levelSwitch: levelSwitch,
                    rollingInterval: RollingInterval.Day,
                    retainedFileCountLimit: 31));
        });
    }

    private static LogEventLevel GetLogLevel(IConfiguration config, string section, LogEventLevel defaultLevel = LogEventLevel.Information)
    {
        // A missing key gives null through ?. and lands in the default arm. The value "warn" is
        // upper-cased to "WARN" and maps to Warning, and "Trace" maps to Verbose just as "Verbose"
        // does.
        return config.GetValue<string>(section)?.ToUpper(CultureInfo.InvariantCulture) switch
        {
            "TRACE" => LogEventLevel.Verbose,
            "VERBOSE" => LogEventLevel.Verbose,
            "DEBUG" => LogEventLevel.Debug,
            "INFORMATION" => LogEventLevel.Information,
            "INFO" => LogEventLevel.Information,
            "WARNING" => LogEventLevel.Warning,
            "WARN" => LogEventLevel.Warning,
            "ERROR" => LogEventLevel.Error,
            "FATAL" => LogEventLevel.Fatal,
            _ => defaultLevel,
        };
    }
}
