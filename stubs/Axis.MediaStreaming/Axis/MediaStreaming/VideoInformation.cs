// Stand-in for the maker's Axis.MediaStreaming library: VideoInformation, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public class VideoInformation
    {
        public VideoInformation(VideoEncoding videoEncoding, Resolution resolution, double? frameRate, VideoTransformationMatrix transformationMatrix = null)
        {
            VideoEncoding = videoEncoding;
            Resolution = resolution;
            FrameRate = frameRate;
            TransformationMatrix = transformationMatrix;
        }

        public VideoEncoding VideoEncoding { get; }

        public Resolution Resolution { get; }

        public double? FrameRate { get; }

        public VideoTransformationMatrix TransformationMatrix { get; }
    }
}
