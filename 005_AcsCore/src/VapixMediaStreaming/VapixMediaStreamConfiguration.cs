namespace AcsCore.VapixMediaStreaming
{
    using System.Collections.Generic;
    using System.Linq;

    using Axis.Core.Contracts;
    using Axis.MediaStreaming;

    /// <summary>
    /// Configuration of how to read a live media stream from a VAPIX camera.
    /// </summary>
    public class VapixMediaStreamConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VapixMediaStreamConfiguration"/> class.
        /// </summary>
        /// <param name="videoConfiguration">The video configuration (optional, null means "no video").</param>
        /// <param name="audioRequest">The audio configuration.</param>
        /// <param name="isFailoverRecordingRequested">True if failover recording is requested.</param>
        /// <param name="profile">Name of stream profile to use (optional).</param>
        public VapixMediaStreamConfiguration(
            VideoConfiguration videoConfiguration, AudioRequest audioRequest, bool isFailoverRecordingRequested, string profile = null)
        {
            // Only a non-null profile is checked, so leaving it out keeps the default of no
            // profile.
            if (profile != null)
            {
                ThrowIfStreamProfileContainsWhiteSpace(profile);
            }

            this.VideoConfiguration = videoConfiguration;
            this.AudioRequest = audioRequest;
            this.IsFailoverRecordingRequested = isFailoverRecordingRequested;
            this.Profile = profile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VapixMediaStreamConfiguration"/> class.
        /// </summary>
        /// <param name="videoConfiguration">The video configuration (optional, null means "no video").</param>
        /// <param name="audioRequest">The audio configuration.</param>
        /// <param name="analyticsRequest">The analytics configuration.</param>
        /// <param name="isFailoverRecordingRequested">True if failover recording is requested.</param>
        /// <param name="profile">Name of stream profile to use (optional).</param>
        public VapixMediaStreamConfiguration(
            VideoConfiguration videoConfiguration,
            AudioRequest audioRequest = AudioRequest.Unessential,
            AnalyticsRequest analyticsRequest = AnalyticsRequest.NoAnalytics,
            bool isFailoverRecordingRequested = false,
            string profile = null)
        {
            if (profile != null)
            {
                ThrowIfStreamProfileContainsWhiteSpace(profile);
            }

            this.VideoConfiguration = videoConfiguration;
            this.AudioRequest = audioRequest;
            this.AnalyticsRequest = analyticsRequest;
            this.IsFailoverRecordingRequested = isFailoverRecordingRequested;
            this.Profile = profile;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VapixMediaStreamConfiguration"/> class.
        /// </summary>
        /// <param name="profile">Name of stream profile to use (optional).</param>
        public VapixMediaStreamConfiguration(string profile)
        {
            // This constructor makes the profile mandatory, while the other two accept null.
            Parameter.RequiresNotNull(profile, "profile");

            ThrowIfStreamProfileContainsWhiteSpace(profile);

            this.AudioRequest = AudioRequest.Unessential;
            // Sets up a Jpeg configuration on view 0 that the filter thread creator does not
            // accept as a live encoding, since its switch allows only Mjpeg, MPEG-4, H.264 and
            // H.265.
            this.VideoConfiguration = new VideoConfiguration(
                new VideoView(0),
                new VideoEncodingConfiguration(VideoEncoding.Jpeg, null),
                null,
                null);
            this.Profile = profile;
        }

        /// <summary>
        /// Gets the video configuration.
        /// </summary>
        public VideoConfiguration VideoConfiguration
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the audio configuration.
        /// </summary>
        public AudioRequest AudioRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the analytics configuration.
        /// </summary>
        public AnalyticsRequest AnalyticsRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether failover recording information is requested.
        /// </summary>
        public bool IsFailoverRecordingRequested
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the stream profile to use.
        /// </summary>
        public string Profile
        {
            get;
            private set;
        }

        /// <summary>
        /// Takes the profile as a character sequence; any Unicode white space, including tabs and
        /// newlines, is rejected, which keeps the name usable as a single URL query value.
        /// </summary>
        private static void ThrowIfStreamProfileContainsWhiteSpace(IEnumerable<char> streamProfile)
        {
            if (streamProfile.Any(char.IsWhiteSpace))
            {
                throw new MediaException("Stream profiles must not contain white space. Found: \"{0}\"", streamProfile);
            }
        }
    }
}
