// Stand-in for the maker's Axis.MediaStreaming library: StreamParameterReceivedAction, written from AcsCore's callers.
namespace Axis.MediaStreaming.RtspClient.HttpConnection
{
    public delegate void StreamParameterReceivedAction(string name, string value);
}
