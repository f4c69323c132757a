/*
 * Builds RTSP URIs that ask an Axis camera for live video, recorded playback or metadata. Live
 * requests go through SupportsAxisMediaUrl: a camera reporting firmware generation 4 gets the
 * /mpeg4/{view}/media.amp form, which only carries MPEG-4 video, and every other camera gets
 * /axis-media/media.amp with a query built from the configuration. That query comes from a chain
 * of Add helpers that append to one UrlQueryParts in a fixed order: stream profile, video, audio,
 * analytics, failover. Playback and metadata URLs use fixed query strings instead.
 */
using System;
using System.Globalization;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.MediaStreaming;
using AcsCore.VapixMediaStreaming.Private;

namespace AcsCore.VapixMediaStreaming
{
    #region VapixRtspUrlBuilder

    /// <summary>
    /// This class creates Vapix 2 and 3 URLs.
    ///
    /// Example url format;
    /// rtsp://10.91.23.246/axis-media/media.amp?camera=1&videocodec=MJPEG&fps=15&resolution=320x240
    /// </summary>
    public static class VapixRtspUrlBuilder
    {
        #region Constants

        /// <summary>
        /// {0} is the camera address and {1} the one-based video view number.
        /// </summary>
        private const string Mpeg4UrlFormat = "rtsp://{0}/mpeg4/{1}/media.amp";
        private const string AxisMediaUrlFormat = "rtsp://{0}/axis-media/media.amp?{1}";
        /// <summary>
        /// FirmwareGeneration value that selects the MPEG-4 URL form.
        /// </summary>
        private const short VapixTwoCameraGeneration = 4;

        #endregion

        #region Public methods

        /// <summary>
        /// Example: view 0, H.264, target 12.3 fps, resolution 640x480, NoAudio, no analytics and
        /// no profile give the camera address followed by
        /// /axis-media/media.amp?camera=1&amp;videocodec=h264&amp;fps=13&amp;resolution=640x480&amp;audio=0.
        /// </summary>
        public static Uri GetLiveUrl(
            VapixMediaStreamConfiguration configuration,
            AxisCamera camera)
        {
            Parameter.RequiresNotNull(configuration, nameof(configuration));
            Parameter.RequiresNotNull(camera, nameof(camera));

            // The MPEG-4 form uses only the camera and video configuration, so profile, audio,
            // analytics and failover settings have no effect on it.
            if (!SupportsAxisMediaUrl(camera))
                return GetMpeg4Url(camera, configuration.VideoConfiguration);

            return GetAxisMediaUrl(configuration, camera);
        }

        public static Uri GetPlaybackUrl(
            string recordingId,
            AxisCamera camera)
        {
            // The recording id is inserted as given, and pull=1 is sent with every playback
            // request.
            var queryParameters = string.Format(
                CultureInfo.InvariantCulture,
                "recordingid={0}&pull=1",
                recordingId);

            return GetAxisMediaUrl(camera, queryParameters);
        }

        public static Uri GetMetadataUrl(ApplicationDataConfiguration applicationDataConfiguration,
            AxisCamera camera)
        {
            // Any format other than Metadata is rejected with an ArgumentException that names this
            // parameter.
            if (applicationDataConfiguration.ApplicationDataFormat != ApplicationDataFormat.Metadata)
            {
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Format {0} is not supported. The Metadata URL can only be used by the metadata format.",
                        ApplicationDataFormatConverter.ToText(applicationDataConfiguration.ApplicationDataFormat)
                    ),
                    nameof(applicationDataConfiguration)
                );
            }

            // Turns video and audio off and metadata and events on, then appends the subscription
            // filters after '&' as they are, so they must already be in query form.
            var queryParameters =
                "video=0" +
                "&audio=0" +
                "&metadata=1" +
                "&event=on" +
                '&' + applicationDataConfiguration.SubscriptionFilters;

            return GetAxisMediaUrl(camera, queryParameters);
        }

        #endregion

        #region Private methods

        private static bool SupportsAxisMediaUrl(AxisCamera camera)
        {
            // An unknown generation is logged and treated as supporting the axis-media form; only
            // generation 4 exactly returns false.
            if (camera.FirmwareGeneration == null)
            {
                Log.Warn("Unknown firmware version");
                return true;
            }

            return camera.FirmwareGeneration != VapixTwoCameraGeneration;
        }

        private static Uri GetMpeg4Url(AxisCamera camera, VideoConfiguration videoConfiguration)
        {
            // Example: a null video configuration, or one encoded as H.264, throws MediaException
            // here.
            if (videoConfiguration is null ||
                videoConfiguration.EncodingConfiguration.Encoding != VideoEncoding.Mpeg4)
            {
                throw new MediaException(
                    "The Vapix 2 RTSP URL type can only be used with MPEG-4");
            }

            return new Uri(string.Format(
                CultureInfo.InvariantCulture,
                Mpeg4UrlFormat,
                camera.Address,
                videoConfiguration.Source.VideoViewIndex + 1));
        }

        private static Uri GetAxisMediaUrl(VapixMediaStreamConfiguration configuration, AxisCamera camera)
        {
            // Parts are appended in the order below, which is the order they appear in the query.
            var queryParts = new UrlQueryParts();

            if (configuration.Profile != null)
                queryParts.Add(MediaUrlParameters.StreamProfileParameter, configuration.Profile);

            // This step always adds at least one part, either video=0 or camera=N, so the query is
            // never empty and UrlQueryParts.ToString has something to join.
            AddVideoParameters(queryParts, configuration.VideoConfiguration);

            AddAudioParameters(queryParts, configuration.AudioRequest);

            AddAnalyticsParameters(queryParts, configuration.AnalyticsRequest);

            if (configuration.IsFailoverRecordingRequested)
            {
                AddFailoverParameter(queryParts);
            }
            return GetAxisMediaUrl(camera, queryParts.ToString());
        }

        private static void AddAudioParameters(UrlQueryParts queryParts, AudioRequest audioRequest)
        {
            switch (audioRequest)
            {
                case AudioRequest.AudioRequired:
                    queryParts.Add(MediaUrlParameters.HasAudioParameter, MediaUrlParameters.EnabledValue);
                    break;

                case AudioRequest.NoAudio:
                    queryParts.Add(MediaUrlParameters.HasAudioParameter, MediaUrlParameters.DisabledValue);
                    break;

                case AudioRequest.Unessential:
                    // In VAPIX, audio is set on by default, so no parameter is sent in this case.
                    break;

                // Any value outside the three handled members fails the assertion.
                default:
                    throw Asserter.FailException("Invalid audio request: {0}", audioRequest);
            }
        }

        private static void AddAnalyticsParameters(UrlQueryParts queryParts, AnalyticsRequest analyticsRequest)
        {
            switch (analyticsRequest)
            {
                case AnalyticsRequest.BoundingBox:
                    queryParts.Add(MediaUrlParameters.AnalyticsParameter, MediaUrlParameters.BoundingBoxValue);
                    break;

                case AnalyticsRequest.Polygon:
                    queryParts.Add(MediaUrlParameters.AnalyticsParameter, MediaUrlParameters.PolygonValue);
                    break;

                case AnalyticsRequest.NoAnalytics:
                    // No analytics parameters are required.
                    break;

                // Values outside the three handled members fail the assertion.
                default:
                    throw Asserter.FailException("Invalid analytics request: {0}", analyticsRequest);
            }
        }

        private static void AddVideoParameters(UrlQueryParts queryParts, VideoConfiguration? videoConfiguration)
        {
            // A missing video configuration turns video off with video=0 and sends no camera
            // number.
            if (videoConfiguration == null)
            {
                queryParts.Add("video", MediaUrlParameters.DisabledValue);
            }
            else
            {
                AddVideoEnabledParameters(queryParts, videoConfiguration);
            }
        }

        private static void AddVideoEnabledParameters(UrlQueryParts queryParts, VideoConfiguration? videoConfiguration)
        {
            Parameter.RequiresNotNull(videoConfiguration!);

            queryParts.Add(MediaUrlParameters.CameraParameter, videoConfiguration!.Source.VideoViewIndex + 1);

            // MPEG-4 sends only the codec, so frame rate, key frame interval, resolution and
            // compression are not applied for it; overlays are still added.
            if (videoConfiguration.EncodingConfiguration.Encoding == VideoEncoding.Mpeg4)
            {
                queryParts.Add(
                    MediaUrlParameters.VideoCodecParameter,
                    GetVideoFormatString(VideoEncoding.Mpeg4));
            }
            else
            {
                AddVideoConfigParameters(queryParts, videoConfiguration);
            }

            if (videoConfiguration.OverlayConfiguration != null)
                AddOverlayParameters(queryParts, videoConfiguration.OverlayConfiguration);
        }

        /// <summary>
        /// Shared by the live, playback and metadata paths; the query string is inserted as given.
        /// </summary>
        private static Uri GetAxisMediaUrl(AxisCamera camera, string queryString)
        {
            return new Uri(
                string.Format(
                    CultureInfo.InvariantCulture,
                    AxisMediaUrlFormat,
                    camera.Address,
                    queryString));
        }

        private static void AddVideoConfigParameters(UrlQueryParts queryParts, VideoConfiguration? configuration)
        {
            Parameter.RequiresNotNull(configuration!);
            VideoEncodingConfiguration encodingConfiguration = configuration!.EncodingConfiguration;

            if (encodingConfiguration.Encoding != VideoEncoding.Auto)
            {
                // By not adding any video codec parameter, the firmware will send video in an encoding of its own
                // choosing.
                queryParts.Add(
                    MediaUrlParameters.VideoCodecParameter,
                    GetVideoFormatString(encodingConfiguration.Encoding));
            }

            // Example: null sends no fps; 0.0 equals MaxTargetFrameRate and sends fps=0; 12.1
            // rounds up to fps=13; -5 or NaN fails both tests and throws MediaException as a
            // client fault.
            double? targetFrameRate = configuration.TargetFrameRate;
            if (targetFrameRate != null)
            {
                int frameRate;
                if (targetFrameRate == VideoConfiguration.MaxTargetFrameRate)
                    // Setting the fps parameter to zero makes the Axis device use its highest possible frame rate.
                    frameRate = 0;
                else if (targetFrameRate > 0) // Setting the target frame rate to a negative value is not allowed.
                    // Round up for acceptable values. The Vapix firmware treats this as a maximum value, and will sync
                    // to unacceptable frame rates (like 12 fps and 17 fps), even if the rounded-up target frame rate is
                    // one frame per second greater.
                    frameRate = (int)Math.Ceiling(targetFrameRate.Value);
                else
                    throw new MediaException(
                        "Invalid target frame rate requested: " + targetFrameRate,
                        ErrorMediaType.ClientFault);

                queryParts.Add(MediaUrlParameters.FrameRateParameter, frameRate);
            }

            SetVideoKeyFrameParameters(queryParts, encodingConfiguration);

            // Null or empty resolution strings send no resolution parameter.
            string? resolution = encodingConfiguration.Resolution;
            if (!string.IsNullOrEmpty(resolution))
                queryParts.Add(MediaUrlParameters.ResolutionParameter, resolution);

            int? compression = encodingConfiguration.Compression;
            // Compression is sent as a whole number, already limited to 0 through 100 by the
            // VideoEncodingConfiguration constructor.
            if (compression != null)
                queryParts.Add(MediaUrlParameters.CompressionParameter, compression.Value);
        }

        private static void SetVideoKeyFrameParameters(
            UrlQueryParts queryParts,
            VideoEncodingConfiguration encodingConfiguration)
        {
            // Only acts when an interval is set: H.264 and H.265 send it, JPEG and MPEG-4 throw
            // MediaException, and any other encoding, including Auto, throws as unknown.
            if (encodingConfiguration.KeyFrameInterval != null)
            {
                switch (encodingConfiguration.Encoding)
                {
                    case VideoEncoding.Jpeg:
                    case VideoEncoding.Mpeg4:
                        throw new MediaException(
                            "Video key frame interval cannot be set for video encoding {0}. Use VapixMediaConfiguration.DefaultVideoKeyFrameInterval.",
                            VideoEncodingConverter.ToText(encodingConfiguration.Encoding));

                    case VideoEncoding.H264:
                    case VideoEncoding.H265:
                        queryParts.Add(
                            MediaUrlParameters.VideoKeyFrameIntervalParameter,
                            encodingConfiguration.KeyFrameInterval.Value);
                        break;

                    default:
                        throw new MediaException("Unknown video encoding: {0}", encodingConfiguration.Encoding);
                }
            }
        }

        private static void AddOverlayParameters(UrlQueryParts queryParts, VideoOverlayConfiguration configuration)
        {
            // Each overlay flag is sent only when it has a value, as 1 for true and 0 for false; a
            // null flag adds nothing.
            if (configuration.ShowClock.HasValue)
                queryParts.Add(
                    MediaUrlParameters.ShowClockParameter,
                    GetEnabledOrDisabledValue(configuration.ShowClock.Value));

            if (configuration.ShowDate.HasValue)
                queryParts.Add(
                    MediaUrlParameters.ShowDateParameter,
                    GetEnabledOrDisabledValue(configuration.ShowDate.Value));

            if (configuration.ShowText.HasValue)
                queryParts.Add(
                    MediaUrlParameters.ShowTextParameter,
                    GetEnabledOrDisabledValue(configuration.ShowText.Value));

            if (configuration.ShowImage.HasValue)
                queryParts.Add(
                    MediaUrlParameters.ShowOverlayImageParameter,
                    GetEnabledOrDisabledValue(configuration.ShowImage.Value));
        }

        /// <summary>
        /// Appended only when failover recording is requested, always with a length of 0.
        /// </summary>
        private static void AddFailoverParameter(UrlQueryParts queryParts)
        {
            const string OverridableParameterName = "failoverrecordinglength";
            const int FailoverLength = 0;
            queryParts.Add(OverridableParameterName, FailoverLength);
        }

        /// <summary>
        /// Auto and any other unlisted value fail the assertion; AddVideoConfigParameters skips the
        /// call for Auto.
        /// </summary>
        private static string GetVideoFormatString(VideoEncoding encoding)
        {
            switch (encoding)
            {
                case VideoEncoding.Jpeg:
                    return MediaUrlParameters.MjpegVideoCodec;

                case VideoEncoding.Mpeg4:
                    return MediaUrlParameters.Mpeg4VideoCodec;

                case VideoEncoding.H264:
                    return MediaUrlParameters.H264VideoCodec;

                case VideoEncoding.H265:
                    return MediaUrlParameters.H265VideoCodec;

                default:
                    throw Asserter.FailException("Unsupported video encoding: {0}", encoding);
            }
        }

        private static string GetEnabledOrDisabledValue(bool value)
        {
            return value ? MediaUrlParameters.EnabledValue : MediaUrlParameters.DisabledValue;
        }

        #endregion
    }

    #endregion
}
