// Stand-in for the maker's Axis.MediaStreaming library: VideoTransformationMatrix, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Transformation of a video stream's image (rotation, mirroring), carried through to file events.</summary>
    public class VideoTransformationMatrix
    {
    }
}
