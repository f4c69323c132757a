using Axis.Core.Contracts;
using Axis.MediaStreaming;

namespace AcsCore.VapixMediaStreaming
{
    /// <summary>
    /// Immutable once constructed. Ranges are checked here, but whether a setting suits the chosen
    /// encoding is only checked when the URL is built.
    /// </summary>
    public class VideoEncodingConfiguration
    {
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="encoding">
        /// The video encoding format. In most cases Vapix allows a non-supported video encoding to be requested. The
        /// firmware will then supply video in a different format.
        /// </param>
        /// <param name="resolution">
        /// The resolution of the video in pixels. Undefined means the Vapix firmware will use <see cref="Resolution"/>
        /// of the specified video source, or if retrieved from an image, use a resolution specific to the image
        /// format.
        /// </param>
        /// <param name="compression">
        /// Set the compression level, only relevant for JPEG encoding. The value is a percentage of original quality.
        /// </param>
        /// <param name="keyFrameInterval">
        /// The key frame interval determines the time between which full frames will be sent, applicable to H.264 and
        /// H.265 encoding. If not set, the Vapix firmware will use the an interval specific to the video encoding.
        /// </param>
        public VideoEncodingConfiguration(
            VideoEncoding encoding = VideoEncoding.Auto,
            string? resolution = null,
            int? compression = null,
            int? keyFrameInterval = null)
        {
            // None is rejected. Auto is allowed and means no codec parameter is sent.
            Parameter.Requires(encoding != VideoEncoding.None);

            // Compression must be 0 to 100 inclusive.
            if (compression != null)
                Parameter.Requires(compression.Value >= 0 && compression.Value <= 100);

            // Zero is accepted as a key frame interval. Only negative values are rejected.
            if (keyFrameInterval != null)
                Parameter.Requires(keyFrameInterval.Value >= 0);

            Encoding = encoding;
            // Resolution is not validated and is sent as given. An empty string is treated as
            // unset by the URL builder.
            Resolution = resolution;
            Compression = compression;
            KeyFrameInterval = keyFrameInterval;
        }

        #endregion

        #region Properties

        public VideoEncoding Encoding
        {
            get;
            private set;
        }

        public string? Resolution
        {
            get;
            private set;
        }

        public int? Compression
        {
            get;
            private set;
        }

        public int? KeyFrameInterval
        {
            get;
            private set;
        }

        #endregion
    }
}
