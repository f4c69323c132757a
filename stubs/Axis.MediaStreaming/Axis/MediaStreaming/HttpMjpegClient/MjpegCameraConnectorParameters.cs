// Stand-in for the maker's Axis.MediaStreaming library: MjpegCameraConnectorParameters, written from AcsCore's callers.
using System;
using System.Net;

namespace Axis.MediaStreaming.HttpMjpegClient
{
    public class MjpegCameraConnectorParameters
    {
        public MjpegCameraConnectorParameters(Uri videoUri, NetworkCredential credential, TimeSpan connectTimeout, TimeSpan keepConnectionTimeout, string userAgentName, bool allowBasicAuthentication, string interfaceId)
        {
            VideoUri = videoUri;
            Credential = credential;
            ConnectTimeout = connectTimeout;
            UserAgentName = userAgentName;
        }

        public Uri VideoUri { get; }

        public NetworkCredential Credential { get; }

        public TimeSpan ConnectTimeout { get; }

        public string UserAgentName { get; }
    }
}
