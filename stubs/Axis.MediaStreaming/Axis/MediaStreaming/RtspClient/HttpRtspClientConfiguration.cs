// Stand-in for the maker's Axis.MediaStreaming library: HttpRtspClientConfiguration, written from AcsCore's callers.
using Axis.MediaStreaming.RtspClient.HttpConnection;

namespace Axis.MediaStreaming.RtspClient
{
    public class HttpRtspClientConfiguration
    {
        public HttpRtspClientConfiguration(
            RtspClientSessionParameters sessionParameters,
            HttpConnectionConfiguration connectionConfiguration,
            ClockDriftSettings clockDriftSettings,
            int maxRtpSequenceNumberGap,
            StreamParameterReceivedAction streamParameterReceived = null)
        {
            SessionParameters = sessionParameters;
            ConnectionConfiguration = connectionConfiguration;
        }

        public RtspClientSessionParameters SessionParameters { get; }

        public HttpConnectionConfiguration ConnectionConfiguration { get; }
    }
}
