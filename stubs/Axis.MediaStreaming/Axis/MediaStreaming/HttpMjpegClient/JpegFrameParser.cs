// Stand-in for the maker's Axis.MediaStreaming library: JpegFrameParser, a plain wrapper of parts into frames.
using System;

namespace Axis.MediaStreaming.HttpMjpegClient
{
    /// <summary>Plain stand-in: each part becomes one video sync-point frame stamped with the time it arrived.</summary>
    public class JpegFrameParser : IWriteFilter<byte[]>
    {
        public JpegFrameParser(TimeSpan keepConnectionTimeout, TimeSpan clockDriftTolerance)
        {
        }

        public IWriteFilter<MediaFrame> Output { get; set; }

        public void Start()
        {
            Output.Start();
        }

        public void Stop()
        {
            Output.Stop();
        }

        public void Write(byte[] mediaItem)
        {
            Output.Write(new MediaFrame(MajorFormat.Video, true, false, DateTime.UtcNow, mediaItem));
        }
    }
}
