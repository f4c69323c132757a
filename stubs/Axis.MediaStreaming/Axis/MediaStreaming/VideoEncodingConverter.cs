// Stand-in for the maker's Axis.MediaStreaming library: VideoEncodingConverter, written from AcsCore's callers.
namespace Axis.MediaStreaming
{
    public static class VideoEncodingConverter
    {
        public static string ToText(VideoEncoding encoding)
        {
            switch (encoding)
            {
                case VideoEncoding.Mjpeg:
                    return "M-JPEG";
                case VideoEncoding.Mpeg4:
                    return "MPEG-4";
                case VideoEncoding.H264:
                    return "H.264";
                case VideoEncoding.H265:
                    return "H.265";
                default:
                    return encoding.ToString();
            }
        }
    }
}
