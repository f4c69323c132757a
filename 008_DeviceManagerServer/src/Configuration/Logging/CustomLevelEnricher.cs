/*
 * Adds a CustomLevel property to every log event, a five-character name for its level, which the
 * file output template prints instead of Serilog's own level token.
 */
using Serilog.Core;
using Serilog.Events;

namespace DeviceManagerServer.Configuration.Logging;

public class CustomLevelEnricher : ILogEventEnricher
{
    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        // Assign 5-character representation for each log level
        var levelText = logEvent.Level switch
        {
            LogEventLevel.Verbose => "TRACE",
            LogEventLevel.Debug => "DEBUG",
            LogEventLevel.Information => "INFO ",
            LogEventLevel.Warning => "WARN ",
            LogEventLevel.Error => "ERROR",
            LogEventLevel.Fatal => "FATAL",
            _ => "ERROR UNKNOWN LOG EVENT",
        };

        // If an event already has a CustomLevel property, it keeps that value. An unlisted level
        // gets the longer fallback text.
        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("CustomLevel", levelText, destructureObjects: true));
    }
}
