// Stand-in for the maker's Axis.MediaStreaming library: HttpRtspClient, a plain RTSP-over-HTTP client that holds its configuration.
using System;

namespace Axis.MediaStreaming.RtspClient
{
    /// <summary>Plain stand-in of the RTSP-over-HTTP client: it holds its configuration and the
    /// frame output; no RTSP session is run, so reading ends the stream at once.</summary>
    public class HttpRtspClient : IByteReadFilter, IWriteFilter<byte[]>
    {
        public HttpRtspClient(HttpRtspClientConfiguration configuration, IWriteFilter<MediaFrame> output)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            Output = output ?? throw new ArgumentNullException(nameof(output));
        }

        public HttpRtspClientConfiguration Configuration { get; }

        public IWriteFilter<MediaFrame> Output { get; }

        public void Start()
        {
        }

        public void Stop()
        {
            Output.Write(MediaFrame.CreateEndOfStreamFrame(EndOfStreamDescription.RemoteStreamEnded));
        }

        public byte[] Read()
        {
            return new byte[0];
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public void Write(byte[] mediaItem)
        {
        }
    }
}
