// Stand-in for the maker's Axis.MediaStreaming library: MjpegMultipartParser, splits the multipart/x-mixed-replace body into its parts.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Axis.MediaStreaming.HttpMjpegClient
{
    /// <summary>Splits the multipart/x-mixed-replace body read from the camera on its boundary (the body's first
    /// line, "--" and the boundary), across block edges, and hands on each part's body (the JPEG image) whole once
    /// the next boundary shows it complete.</summary>
    public class MjpegMultipartParser : IWriteFilter<byte[]>
    {
        private static readonly byte[] LineEnd = Encoding.ASCII.GetBytes("\r\n");
        private static readonly byte[] HeaderEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
        private readonly List<byte> buffer = new List<byte>();
        private byte[] delimiter;

        public IWriteFilter<byte[]> Output { get; set; }

        public void Start()
        {
            buffer.Clear();
            delimiter = null;
            Output.Start();
        }

        public void Stop()
        {
            Output.Stop();
        }

        public void Write(byte[] mediaItem)
        {
            buffer.AddRange(mediaItem);
            if (delimiter == null)
            {
                // The first boundary line; what follows it (its line end, the part's headers) stays in the buffer.
                var start = IndexOf(Encoding.ASCII.GetBytes("--"), 0);
                var end = start < 0 ? -1 : IndexOf(LineEnd, start);
                if (end < 0)
                {
                    return;
                }

                delimiter = LineEnd.Concat(Encoding.ASCII.GetBytes(Encoding.ASCII.GetString(buffer.GetRange(start, end - start).ToArray()).Trim())).ToArray();
                buffer.RemoveRange(0, start + delimiter.Length - LineEnd.Length);
            }

            int next;
            while ((next = IndexOf(delimiter, 0)) >= 0)
            {
                // A part: the rest of its boundary line, its headers, an empty line, then the image.
                var body = IndexOf(HeaderEnd, 0) + HeaderEnd.Length;
                if (body >= HeaderEnd.Length && body <= next)
                {
                    Output.Write(buffer.GetRange(body, next - body).ToArray());
                }

                buffer.RemoveRange(0, next + delimiter.Length);
            }
        }

        private int IndexOf(byte[] pattern, int from)
        {
            for (var i = from; i <= buffer.Count - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && buffer[i + j] == pattern[j])
                {
                    j++;
                }

                if (j == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
