/*
 * Holds the string constants used to build and read media streaming URI queries: mode values,
 * parameter names, a date format and quality values.
 */
namespace AcsCore.MediaStreaming;

public static class MediaStreamingUriConstants
{
    /// <summary>
    /// These mode values go with ModeParameter. Being const, they are compiled into referencing
    /// assemblies, which must be rebuilt if a value changes.
    /// </summary>
    public const string LiveViewMode = "liveview";
    public const string PlaybackMode = "playback";
    public const string AnalyticsMode = "analytics";
    public const string AudioTransmitMode = "audiotransmit";
    
    // Query MediaPlaybackHost parameter definitions
    public const string ModeParameter = "mode";
    public const string SessionParameter = "session";
    public const string TokenParameter = "token";
    public const string PositionParameter = "position";
    public const string DurationParameter = "duration";
    public const string CameraIdParameter = "camera";
    public const string QualityLevelParameter = "quality";
    public const string UseAudioIfAvailableParameter = "audio";
    public const string SequenceParameter = "sequence";
    public const string StartTimeParameter = "start";
    public const string EndTimeParameter = "end";
    public const string UseFramePrerollingParameter = "prerolling";
    public const string RateParameter = "rate";
    public const string DataRateLimitParameter = "dataRateLimit";
    public const string FrameRateLimitParameter = "frameRateLimit";
    /// <summary>
    /// A prefix, not a whole parameter name.
    /// </summary>
    public const string XAxisParameterBeginning = "X_AXIS_";

    /// <summary>
    /// Seven f digits keep DateTime's full tick precision. The trailing Z is copied literally, so
    /// values must already be UTC. The result needs no percent-encoding.
    /// </summary>
    public const string DateFormat = "yyyy-MM-dd-HHmmss-fffffffZ";

    public const string QualityLevelHighValue = "high";
    public const string QualityLevelMediumValue = "medium";
    public const string QualityLevelLowValue = "low";
    public const string QualityLevelHighestAvailableValue = "highestavailable";
    public const string QualityLevelExternal = "external";
}
