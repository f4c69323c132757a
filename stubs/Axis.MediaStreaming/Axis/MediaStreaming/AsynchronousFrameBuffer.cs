// Stand-in for the maker's Axis.MediaStreaming library: AsynchronousFrameBuffer, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Plain stand-in: hands frames on directly.</summary>
    public class AsynchronousFrameBuffer : ForwardingMediaFrameFilter
    {
        public AsynchronousFrameBuffer(int maxNumberBufferedFrames)
        {
        }
    }
}
