/*
 * Declares a circular buffer of media frames addressed by uint positions. Callers step through
 * positions with GetNextPosition, read with TryGetFrame, and trim by passing the count from
 * GetNumberOfFramesToRemove to RemoveFrames.
 */
using Axis.MediaStreaming;

namespace AcsCore.MediaStreaming
{
    /// <summary>
    /// Defines a circular buffer of media frames.
    /// </summary>
    public interface IFrameBuffer
    {
        uint GetNextPosition(uint previousPosition);
        void AddFrame(MediaFrame frame);
        uint GetNextAddPosition();
        uint? GetPositionOfLastVideoFrame();
        uint GetStartPositionOfLastGop();
        uint GetNumberOfFramesFromPosition(uint position);
        ulong GetBufferSize(uint position);
        uint GetNumberOfFramesToRemove(uint nextReadPosition);
        MediaFrame TryGetFrame(uint position);
        void RemoveFrames(uint numberOfFramesToRemove);
    }
}
