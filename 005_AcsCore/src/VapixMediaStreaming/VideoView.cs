/*
 * Identifies a video source by a zero-based index, which the URL builder sends as the index plus
 * one.
 */
using Axis.Core.Contracts;

namespace AcsCore.VapixMediaStreaming
{
    public class VideoView
    {
        public VideoView(int videoViewIndex = 0)
        {
            Parameter.Requires(videoViewIndex >= 0); // OK since video view indexes are zero-based.
            VideoViewIndex = videoViewIndex;
        }

        public int VideoViewIndex
        {
            get;
            private set;
        }
    }
}
