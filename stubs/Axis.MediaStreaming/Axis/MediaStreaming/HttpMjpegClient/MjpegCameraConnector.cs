// Stand-in for the maker's Axis.MediaStreaming library: MjpegCameraConnector, a plain HTTP byte source.
using System.IO;
using System.Net;

namespace Axis.MediaStreaming.HttpMjpegClient
{
    /// <summary>Plain stand-in: opens an HTTP GET on the video URL and hands on the body bytes.</summary>
    public class MjpegCameraConnector : IByteReadFilter
    {
        private Stream stream;

        public MjpegCameraConnector(MjpegCameraConnectorParameters parameters)
        {
            Parameters = parameters;
        }

        public MjpegCameraConnectorParameters Parameters { get; }

        public void Start()
        {
            var request = (HttpWebRequest)WebRequest.Create(Parameters.VideoUri);
            request.Credentials = Parameters.Credential;
            request.UserAgent = Parameters.UserAgentName;
            request.Timeout = (int)Parameters.ConnectTimeout.TotalMilliseconds;
            try
            {
                stream = request.GetResponse().GetResponseStream();
            }
            catch (WebException e)
            {
                throw new MediaException("Could not connect to camera.", e);
            }
        }

        public byte[] Read()
        {
            var buffer = new byte[16384];
            var read = Read(buffer, 0, buffer.Length);
            var result = new byte[read];
            System.Array.Copy(buffer, result, read);
            return result;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                return stream.Read(buffer, offset, count);
            }
            catch (IOException e)
            {
                throw new MediaException("Could not read from camera.", e);
            }
        }
    }
}
