/*
 * Describes one requested video stream: which view, how it is encoded, an optional target frame
 * rate and optional overlay switches. Values are fixed at construction and read by
 * VapixRtspUrlBuilder when it forms the URL query.
 */
using Axis.Core.Contracts;

namespace AcsCore.VapixMediaStreaming
{
    public class VideoConfiguration
    {
        /// <summary>
        /// Passing this value as the target frame rate asks for the highest rate; the builder sends
        /// it as fps=0.
        /// </summary>
        public static readonly double MaxTargetFrameRate = 0.0;

        public VideoConfiguration(
            VideoView source,
            VideoEncodingConfiguration encodingConfiguration,
            double? targetFrameRate = null,
            VideoOverlayConfiguration? overlayConfiguration = null)
        {
            Parameter.RequiresNotNull(source!);
            Parameter.RequiresNotNull(encodingConfiguration!);

            Source = source!;
            EncodingConfiguration = encodingConfiguration!;
            // Null leaves the frame rate out of the URL; positive values are rounded up by the
            // builder.
            TargetFrameRate = targetFrameRate;
            OverlayConfiguration = overlayConfiguration;
        }

        public VideoView Source
        {
            get;
            private set;
        }

        public VideoEncodingConfiguration EncodingConfiguration
        {
            get;
            private set;
        }

        public double? TargetFrameRate
        {
            get;
            private set;
        }

        public VideoOverlayConfiguration? OverlayConfiguration
        {
            get;
            private set;
        }
    }
}
