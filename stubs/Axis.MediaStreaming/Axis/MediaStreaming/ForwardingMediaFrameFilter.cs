// Stand-in for the maker's Axis.MediaStreaming library: ForwardingMediaFrameFilter, the shared base of the plain frame filters below.
namespace Axis.MediaStreaming
{
    /// <summary>Hands every frame on to Output.</summary>
    public abstract class ForwardingMediaFrameFilter : IWriteFilter<MediaFrame>
    {
        public IWriteFilter<MediaFrame> Output { get; set; }

        public virtual void Start()
        {
            Output.Start();
        }

        public virtual void Stop()
        {
            Output.Stop();
        }

        public virtual void Write(MediaFrame mediaItem)
        {
            Output.Write(mediaItem);
        }
    }
}
