using System;
using Axis.MediaStreaming;
using Axis.MediaStreaming.RtspClient;
using HttpConnection = Axis.MediaStreaming.RtspClient.HttpConnection;

namespace AcsCore.VapixMediaStreaming
{
    /// <summary>
    /// Enumeration of the alternatives available when requesting
    /// analytics 
    /// </summary>
    public enum AnalyticsRequest
    {
        /// <summary>
        /// Zero is the default value, so an unset request means no analytics.
        /// </summary>
        NoAnalytics = 0,
        BoundingBox,
        Polygon
    }

    /// <summary>
    /// Enumeration of the alternatives available when requesting
    /// AudioSetting
    /// </summary>
    public enum AudioRequest
    {
        /// <summary>
        /// Zero is the default value, so an unset request means audio is required and checked;
        /// Unessential has to be chosen explicitly.
        /// </summary>
        AudioRequired = 0, // Audio requested through audio-check flag
        NoAudio,
        Unessential //  request by default 
    }

    /// <summary>
    /// The three overloads start a live stream, a live stream with parameter and time-mapping
    /// callbacks, and a recorded stream from the given recording id and media start time.
    /// </summary>
    public interface IVapixFilterThreadCreator
    {
        IFilterThread Create( IWriteFilter<MediaFrame> mediaFrameWriteFilter, AxisCamera camera, VapixMediaStreamConfiguration configuration );
        /// <summary>
        /// mediaTimeMappingUpdated is optional; when it is null no mapping updates are reported.
        /// </summary>
        IFilterThread Create( IWriteFilter<MediaFrame> mediaFrameWriteFilter, AxisCamera camera, VapixMediaStreamConfiguration configuration, HttpConnection.StreamParameterReceivedAction streamParameterReceived, Action<DateTime, DateTime> mediaTimeMappingUpdated = null );
        IFilterThread Create( IWriteFilter<MediaFrame> mediaFrameWriteFilter, AxisCamera camera, string recordingId, DateTime mediaStartTime );
    }
}
