/*
 * Builds a ByteFilterThread whose filters pull bytes from an Axis camera and hand MediaFrame
 * objects to a caller-supplied write filter. Live requests take one of two paths. M-JPEG video
 * uses an HTTP multipart connector and JPEG parser. MPEG4, H.264, H.265 or audio only use an
 * RTSP-over-HTTP client set up through HttpRtspClientInitializer. Recording playback has its own
 * overload, which builds an RTSP chain from a playback URL. Every chain ends in an
 * AsynchronousFrameBuffer in front of the caller's filter, and every instance setting is readonly
 * and fixed in the constructor.
 */
namespace AcsCore.VapixMediaStreaming
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.MediaStreaming;
    using Axis.MediaStreaming.HttpMjpegClient;
    using Axis.MediaStreaming.Protocols.Rtsp;
    using Axis.MediaStreaming.RtspClient;
    using Axis.MediaStreaming.RtspClient.HttpConnection;

    /// <summary>
    /// The VapixFilterThreadCreator relies on the ByteFilterThread to build filter thread for RTSP over HTTP.
    /// This can be used for example for VAPIX cameras that requires RTSP over HTTPS.
    /// </summary>
    public class VapixFilterThreadCreator : IVapixFilterThreadCreator
    {
        /// <summary>
        /// Sent in the RTSP session parameters, the HTTP connection configuration and the M-JPEG
        /// connector parameters.
        /// </summary>
        private readonly string userAgentName;

        private readonly TimeSpan connectTimeout;

        /// <summary>
        /// Given to both the HTTP connections and the JpegFrameParser on the M-JPEG path.
        /// </summary>
        private readonly TimeSpan keepConnectionTimeout;

        /// <summary>
        /// The RTSP paths pass the whole settings object on, while the M-JPEG path uses only its
        /// Tolerance.
        /// </summary>
        private readonly ClockDriftSettings clockDriftSettings;

        /// <summary>
        /// Capacity of the AsynchronousFrameBuffer created for each filter thread.
        /// </summary>
        private readonly int maxNumberBufferedFrames;

        /// <summary>
        /// Used only by the RTSP client configurations, so it has no effect on M-JPEG streams.
        /// </summary>
        private readonly int maxRtpSequenceNumberGap;

        /// <summary>
        /// Limit given to the NonSyncPointLimiter on live RTSP streams; playback and M-JPEG chains
        /// have no limiter.
        /// </summary>
        private readonly int maxNonSyncPointFrames;

        /// <summary>
        /// Passed to the RTSP session, the HTTP connection and the M-JPEG connector alike, and
        /// defaults to true.
        /// </summary>
        private readonly bool allowBasicAuthentication;

        /// <summary>
        /// Initializes a new instance of the <see cref="VapixFilterThreadCreator"/> class.
        /// </summary>
        /// <param name="userAgentName">User agent name used when interacting with the camera.</param>
        /// <param name="connectTimeout">Time limit for completing the connection.</param>
        /// <param name="keepConnectionTimeout">Waiting time for data before closing connection.</param>
        /// <param name="clockDriftSettings">Settings for clock drift.</param>
        /// <param name="maxNumberBufferedFrames">Maximum number of buffered frames.</param>
        /// <param name="maxRtpSequenceNumberGap">Maximum acceptable RTP sequence number gap.</param>
        /// <param name="allowBasicAuthentication">Indicates whether basic authentication is allowed.</param>
        public VapixFilterThreadCreator(
            string userAgentName,
            TimeSpan connectTimeout,
            TimeSpan keepConnectionTimeout,
            ClockDriftSettings clockDriftSettings,
            int maxNumberBufferedFrames,
            int maxRtpSequenceNumberGap,
            bool allowBasicAuthentication = true)
        {
            this.userAgentName = userAgentName;
            this.connectTimeout = connectTimeout;
            this.keepConnectionTimeout = keepConnectionTimeout;
            this.clockDriftSettings = clockDriftSettings;
            this.maxNumberBufferedFrames = maxNumberBufferedFrames;
            this.maxRtpSequenceNumberGap = maxRtpSequenceNumberGap;
            this.allowBasicAuthentication = allowBasicAuthentication;
            // Not a constructor argument, so every instance uses 1000.
            this.maxNonSyncPointFrames = 1000;
        }

        /// <summary>
        /// Create a <see cref="ByteFilterThread"/> object that can read from a live camera.
        /// </summary>
        /// <param name="mediaFrameWriteFilter">Output filter for the media frames.</param>
        /// <param name="camera">Camera information and credentials.</param>
        /// <param name="configuration">Configurations of the camera.</param>
        /// <returns>A <see cref="ByteFilterThread"/> object.</returns>
        public IFilterThread Create(
            IWriteFilter<MediaFrame> mediaFrameWriteFilter,
            AxisCamera camera,
            VapixMediaStreamConfiguration configuration)
        {
            // Passes null for both callbacks, so stream parameters are not reported and media time
            // mapping updates are not forwarded.
            return this.Create(mediaFrameWriteFilter, camera, configuration, null, null);
        }

        /// <summary>
        /// Create a <see cref="ByteFilterThread"/> object that can read from a live camera.
        /// </summary>
        /// <param name="mediaFrameWriteFilter">Output filter for the media frames.</param>
        /// <param name="camera">Camera information and credentials.</param>
        /// <param name="configuration">Configurations of the camera.</param>
        /// <param name="streamParameterReceived">Action invoked upon parameter received. Set to <c>null</c> to disable parameter handling.</param>
        /// <param name="mediaTimeMappingUpdated">Action invoked when "Current media time is X" is received. Set to <c>null</c> to disable forward clock drift synchronization.</param>
        /// <returns>A <see cref="ByteFilterThread"/> object.</returns>
        public IFilterThread Create(
            IWriteFilter<MediaFrame> mediaFrameWriteFilter,
            AxisCamera camera,
            VapixMediaStreamConfiguration configuration,
            StreamParameterReceivedAction streamParameterReceived,
            Action<DateTime, DateTime> mediaTimeMappingUpdated)
        {
            // Checked before anything is built, so a null argument fails without creating a
            // thread.
            Parameter.RequiresNotNull(mediaFrameWriteFilter);
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(configuration);

            var filterThread = new ByteFilterThread(ThreadPriority.AboveNormal);

            // Built first so that each branch below can make it the last filter before the
            // caller's output.
            var asynchronousFrameBuffer = new AsynchronousFrameBuffer(this.maxNumberBufferedFrames)
            {
                Output = mediaFrameWriteFilter
            };
            // Resolved before branching because both the audio-only and the video verifiers need
            // it. An unknown AudioRequest throws here.
            var acceptedAudioEncodings = GetAcceptedAudioEncodings(configuration.AudioRequest);

            var videoConfiguration = configuration.VideoConfiguration;
            // A null video configuration means audio only, so the thread is named after the
            // address alone.
            if (videoConfiguration == null)
            {
                // Video is not requested, audio only.
                filterThread.ThreadName = camera.Address;

                // Audio only combined with NoAudio would request nothing. The half-built thread is
                // then dropped along with the exception.
                if (configuration.AudioRequest == AudioRequest.NoAudio)
                {
                    throw new ArgumentException("Either video or audio must be requested.", "configuration");
                }

                // Bytes -> RtspClient -> MediaFormatVerifier -> AsynchronousFrameBuffer -> Output
                var audioVerifier = new MediaFormatVerifier(VideoEncoding.None, acceptedAudioEncodings)
                {
                    Output = asynchronousFrameBuffer
                };

                // Chain for audio only: RTSP client, then NonSyncPointLimiter, then the verifier,
                // then the buffer. No sync-point filter is added because there is no video.
                this.BuildRtspFilters(filterThread, camera, configuration, audioVerifier, streamParameterReceived, mediaTimeMappingUpdated);
            }
            else
            {
                // For example, address "cam1" with view index 0 gives the name "cam1/0".
                filterThread.ThreadName = camera.Address + "/" + videoConfiguration.Source.VideoViewIndex;

                // Video.
                var requestedEncoding = videoConfiguration.EncodingConfiguration.Encoding;

                // Checks each frame against the requested video encoding and the accepted audio
                // encodings before it reaches the buffer.
                var verifier = new MediaFormatVerifier(requestedEncoding, acceptedAudioEncodings)
                {
                    Output = asynchronousFrameBuffer
                };

                switch (requestedEncoding)
                {
                    // M-JPEG does not use RTSP; it is fetched over plain multipart HTTP.
                    case VideoEncoding.Mjpeg:
                        // <Build MultipartHttpMjpeg>
                        this.BuildMultipartHttpMjpegFilters(filterThread, camera, videoConfiguration, verifier);

                        // </Build MultipartHttpMjpeg>
                        break;
                    // All three encodings share the RTSP-over-HTTP chain.
                    case VideoEncoding.Mpeg4:
                    case VideoEncoding.H264:
                    case VideoEncoding.H265:
                        // <Build RtspOverHttp H264, H265 or MPEG4>
                        this.BuildRtspFilters(filterThread, camera, configuration, verifier, streamParameterReceived, mediaTimeMappingUpdated);

                        // </Build RtspOverHttp>
                        break;
                    // Any other encoding is rejected after the thread and filters have been
                    // created, so they are discarded along with the exception.
                    default:
                        throw new ArgumentException(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "VideoEncoding {0} is not supported.",
                                requestedEncoding),
                            "configuration");
                }
            }

            return filterThread;
        }

        /// <summary>
        /// Create a <see cref="ByteFilterThread"/> object that can read from a local storage recording.
        /// </summary>
        /// <param name="mediaFrameWriteFilter">Output filter for the media frames.</param>
        /// <param name="camera">Camera information and credentials.</param>
        /// <param name="recordingId">Recording id to playback.</param>
        /// <param name="mediaStartTime">Position or start time to playback from.</param>
        /// <returns>A <see cref="ByteFilterThread"/> object that can read local storage video and audio.</returns>
        public IFilterThread Create(
            IWriteFilter<MediaFrame> mediaFrameWriteFilter,
            AxisCamera camera,
            string recordingId,
            DateTime mediaStartTime)
        {
            // The playback chain has no format verifier and no non-sync-point limiter, unlike the
            // live chains.
            Log.Debug("Create local storage recording for {0}", recordingId);

            Parameter.RequiresNotNull(mediaFrameWriteFilter);
            Parameter.RequiresNotNull(camera);

            var filterThread = new ByteFilterThread(ThreadPriority.AboveNormal);
            // Names the thread by the camera's VideoSource, whereas live video uses the configured
            // view index.
            filterThread.ThreadName = camera.Address + "/" + camera.VideoSource;

            var asynchronousFrameBuffer = new AsynchronousFrameBuffer(this.maxNumberBufferedFrames)
            {
                Output = mediaFrameWriteFilter
            };
            this.BuildLocalStorageRtspFilters(filterThread, camera, recordingId, mediaStartTime, asynchronousFrameBuffer);

            return filterThread;
        }

        /// <summary>
        /// AudioRequired lists the four audio encodings but excludes None, so a stream without
        /// audio is not accepted. NoAudio accepts only None. Unessential accepts None plus the same
        /// four.
        /// </summary>
        private static IEnumerable<AudioEncoding> GetAcceptedAudioEncodings(AudioRequest audioRequest)
        {
            switch (audioRequest)
            {
                case AudioRequest.AudioRequired:
                    return new List<AudioEncoding>
                    {
                        AudioEncoding.Zipstream,
                        AudioEncoding.Aac,
                        AudioEncoding.L16,
                        AudioEncoding.G711
                    };

                case AudioRequest.NoAudio:
                    return new List<AudioEncoding> { AudioEncoding.None };

                case AudioRequest.Unessential:
                    return new List<AudioEncoding>
                    {
                        AudioEncoding.None,
                        AudioEncoding.Zipstream,
                        AudioEncoding.Aac,
                        AudioEncoding.L16,
                        AudioEncoding.G711
                    };

                default:
                    // The assert helper returns the exception, and the method throws it.
                    throw Asserter.FailException("Invalid audio request: {0}", audioRequest);
            }
        }

        /// <summary>
        /// Failover recording is the only parameter ever requested; otherwise the list is empty and
        /// no parameter names are asked for.
        /// </summary>
        private static List<string> GetParameterNamesToGet(VapixMediaStreamConfiguration configuration)
        {
            var parameterNames = new List<string>();

            if (configuration.IsFailoverRecordingRequested)
            {
                parameterNames.Add(RtspParameter.FailoverRecordingParameterName);
            }

            return parameterNames;
        }

        /// <summary>
        /// Resulting chain: RTSP client, NonSyncPointLimiter, an InitialVideoSyncPointFilter for
        /// H.264 or H.265 only, then the given filter.
        /// </summary>
        private void BuildRtspFilters(
            ByteFilterThread filterThread,
            AxisCamera camera,
            VapixMediaStreamConfiguration configuration,
            IWriteFilter<MediaFrame> mediaFrameWriteFilter,
            StreamParameterReceivedAction streamParameterReceived,
            Action<DateTime, DateTime> mediaTimeMappingUpdated)
        {
            // Build filters.
            var rtspUrl = VapixRtspUrlBuilder.GetLiveUrl(configuration, camera);

            // The HTTP tunnel address is derived from the RTSP URL, so both share the same host
            // and path.
            var connectionConfiguration = this.GetHttpConnectionConfiguration(camera, rtspUrl);

            // Parameters
            var parameterNames = GetParameterNamesToGet(configuration);

            // True only when the generation is exactly 4 and no audio is wanted; a null generation
            // compares as false.
            var isFourthGenerationWithoutAudio = camera.FirmwareGeneration == 4 && configuration.AudioRequest == AudioRequest.NoAudio;
            var rtspClientSessionParameters = new RtspClientSessionParameters(
                rtspUrl,
                this.userAgentName,
                parameterNames,
                isFourthGenerationWithoutAudio,
                allowBasicAuthentication: this.allowBasicAuthentication,
                mediaTimeMappingUpdated: mediaTimeMappingUpdated);

            IWriteFilter<MediaFrame> output;
            var videoConfiguration = configuration.VideoConfiguration;
            if (videoConfiguration == null)
            {
                output = mediaFrameWriteFilter;
            }
            else
            {
                var requestedEncoding = videoConfiguration.EncodingConfiguration.Encoding;
                // MPEG4 gets no sync-point filter, so its frames pass straight from the limiter to
                // the given filter.
                if (requestedEncoding == VideoEncoding.H264 || requestedEncoding == VideoEncoding.H265)
                {
                    // To be compatible with MediaFormatVerifier while SetPosition returns full frames
                    output = new InitialVideoSyncPointFilter()
                                 {
                                     Output = mediaFrameWriteFilter
                                 };
                }
                else
                {
                    output = mediaFrameWriteFilter;
                }
            }

            // Wraps whatever output was chosen above, so the limiter is always the first filter
            // after the RTSP client, with a limit of 1000 frames.
            output = new NonSyncPointLimiter(this.maxNonSyncPointFrames)
                         {
                             Output = output
                         };

            var httpRtspClientConfiguration = new HttpRtspClientConfiguration(
                rtspClientSessionParameters,
                connectionConfiguration,
                this.clockDriftSettings,
                this.maxRtpSequenceNumberGap,
                streamParameterReceived: streamParameterReceived);

            // Hands the filter thread, the head of the chain and the client configuration to the
            // initializer, which attaches the client to the thread.
            HttpRtspClientInitializer.InitializeHttpRtspClient(filterThread, output, httpRtspClientConfiguration);
        }

        /// <summary>
        /// Playback chain: RTSP client, then InitialVideoSyncPointFilter, then the given filter,
        /// which here is the buffer.
        /// </summary>
        private void BuildLocalStorageRtspFilters(
            ByteFilterThread filterThread,
            AxisCamera camera,
            string recordingId,
            DateTime mediaStartTime,
            IWriteFilter<MediaFrame> mediaFrameWriteFilter)
        {
            // Build filters.
            // The syncpoint filter is needed because the camera will deliver a backwards video frame as first video frame when not in live mode.
            var syncpointFilter = new InitialVideoSyncPointFilter { Output = mediaFrameWriteFilter };

            var rtspUrl = VapixRtspUrlBuilder.GetPlaybackUrl(recordingId, camera);
            // A media start time is set instead of parameter names or a media time callback, so
            // playback starts at the requested position.
            var rtspClientSessionParameters =
                new RtspClientSessionParameters(
                    rtspUrl,
                    this.userAgentName,
                    allowBasicAuthentication: this.allowBasicAuthentication,
                    mediaStartTime: mediaStartTime);

            var connectionConfiguration = this.GetHttpConnectionConfiguration(camera, rtspUrl);

            var httpRtspClientConfiguration = new HttpRtspClientConfiguration(
                rtspClientSessionParameters,
                connectionConfiguration,
                this.clockDriftSettings,
                this.maxRtpSequenceNumberGap);

            HttpRtspClientInitializer.InitializeHttpRtspClient(filterThread, syncpointFilter, httpRtspClientConfiguration);
        }

        /// <summary>
        /// Reuses the RTSP URL's host and path. The scheme and port follow camera.Schema, and the
        /// query and fragment are removed. For example, with Https and HttpsPort 443, an RTSP URL
        /// with path /p and query ?a=1 becomes scheme https, port 443, path /p and no query.
        /// </summary>
        private HttpConnectionConfiguration GetHttpConnectionConfiguration(AxisCamera camera, Uri rtspUrl)
        {
            var httpUriBuilder = new UriBuilder(rtspUrl)
            {
                Scheme = camera.GetSchemaValue(),
                Query = string.Empty,
                Fragment = string.Empty,
                Port = camera.Schema == SchemaMode.Http ? camera.HttpPort : camera.HttpsPort,
            };

            // Credentials come from the camera on every call. The certificate callback and
            // interface id are passed through even when they are null.
            var httpAuth = new HttpConnectionConfiguration(
                httpUriBuilder.Uri,
                new System.Net.NetworkCredential(camera.UserName, camera.Password),
                this.connectTimeout,
                this.keepConnectionTimeout,
                this.userAgentName,
                this.allowBasicAuthentication,
                camera.RemoteCertificateValidationCallback,
                interfaceId: camera.InterfaceId);

            return httpAuth;
        }

        /// <summary>
        /// Unlike the RTSP paths, this chain has no NonSyncPointLimiter and no sync-point filter.
        /// </summary>
        private void BuildMultipartHttpMjpegFilters(
            ByteFilterThread filterThread,
            AxisCamera camera,
            VideoConfiguration videoConfiguration,
            IWriteFilter<MediaFrame> mediaFrameWriteFilter)
        {
            // GetUrl throws unless the encoding is M-JPEG, which the switch in Create already
            // ensures.
            var videoUri = VapixMjpegUrlBuilder.GetUrl(camera, videoConfiguration);

            var credential = new System.Net.NetworkCredential(camera.UserName, camera.Password);

            var parameters = new MjpegCameraConnectorParameters(
                videoUri,
                credential,
                this.connectTimeout,
                this.keepConnectionTimeout,
                this.userAgentName,
                this.allowBasicAuthentication,
                camera.InterfaceId);
            var mjpegSource = new MjpegCameraConnector(parameters);
            var mjpegParser = new MjpegMultipartParser();
            var jpegFrameParser = new JpegFrameParser(this.keepConnectionTimeout, this.clockDriftSettings.Tolerance);

            // The connector is both the thread's source and its input. The multipart parser
            // receives the thread's output and feeds the JPEG parser, which writes to the given
            // filter.
            filterThread.Source = mjpegSource;
            filterThread.Input = mjpegSource;
            filterThread.Output = mjpegParser;
            mjpegParser.Output = jpegFrameParser;
            jpegFrameParser.Output = mediaFrameWriteFilter;
        }
    }
}
