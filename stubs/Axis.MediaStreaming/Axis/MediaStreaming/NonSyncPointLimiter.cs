// Stand-in for the maker's Axis.MediaStreaming library: NonSyncPointLimiter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Fails the stream when more than MaxNonSyncPointFrames video frames come without a sync point.</summary>
    public class NonSyncPointLimiter : ForwardingMediaFrameFilter
    {
        private int count;

        public NonSyncPointLimiter(int maxNonSyncPointFrames)
        {
            MaxNonSyncPointFrames = maxNonSyncPointFrames;
        }

        public int MaxNonSyncPointFrames { get; }

        public override void Write(MediaFrame mediaItem)
        {
            if (mediaItem.MajorFormat == MajorFormat.Video)
            {
                count = mediaItem.IsSyncPoint ? 0 : count + 1;
                if (count > MaxNonSyncPointFrames)
                {
                    throw new MediaException("More than {0} video frames without sync point.", MaxNonSyncPointFrames);
                }
            }

            base.Write(mediaItem);
        }
    }
}
