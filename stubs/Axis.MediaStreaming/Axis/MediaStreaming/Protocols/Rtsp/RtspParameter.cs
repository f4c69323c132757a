// Stand-in for the maker's Axis.MediaStreaming library: RtspParameter, written from AcsCore's callers.
namespace Axis.MediaStreaming.Protocols.Rtsp
{
    public static class RtspParameter
    {
        public const string FailoverRecordingParameterName = "FailoverRecording";
    }
}
