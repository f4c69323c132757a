// Stand-in for the maker's Axis.MediaStreaming library: HttpRtspClientInitializer, written from AcsCore's callers.
namespace Axis.MediaStreaming.RtspClient
{
    public static class HttpRtspClientInitializer
    {
        /// <summary>Joins a client for the configuration to the filter thread: source, input and output.</summary>
        public static HttpRtspClient InitializeHttpRtspClient(ByteFilterThread filterThread, IWriteFilter<MediaFrame> output, HttpRtspClientConfiguration configuration)
        {
            var client = new HttpRtspClient(configuration, output);
            filterThread.Source = client;
            filterThread.Input = client;
            filterThread.Output = client;
            return client;
        }
    }
}
