// Stand-in for the maker's Axis.MediaStreaming library: MjpegMultipartParser, a plain pass-through.
namespace Axis.MediaStreaming.HttpMjpegClient
{
    /// <summary>Plain stand-in: no multipart parsing; every byte block is handed on as one part.</summary>
    public class MjpegMultipartParser : IWriteFilter<byte[]>
    {
        public IWriteFilter<byte[]> Output { get; set; }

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
            Output.Write(mediaItem);
        }
    }
}
