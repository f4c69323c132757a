// Stand-in for the maker's Axis.MediaStreaming library: InitialVideoSyncPointFilter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    /// <summary>Drops video frames until the first video sync point.</summary>
    public class InitialVideoSyncPointFilter : ForwardingMediaFrameFilter
    {
        private bool isSyncPointReceived;

        public override void Start()
        {
            isSyncPointReceived = false;
            base.Start();
        }

        public override void Write(MediaFrame mediaItem)
        {
            if (mediaItem.MajorFormat == MajorFormat.Video && !isSyncPointReceived)
            {
                if (!mediaItem.IsSyncPoint)
                {
                    return;
                }

                isSyncPointReceived = true;
            }

            base.Write(mediaItem);
        }
    }
}
