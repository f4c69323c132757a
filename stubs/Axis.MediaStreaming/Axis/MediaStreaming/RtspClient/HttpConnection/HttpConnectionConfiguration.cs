// Stand-in for the maker's Axis.MediaStreaming library: HttpConnectionConfiguration, written from AcsCore's callers.
using System;
using System.Net;
using System.Net.Security;

namespace Axis.MediaStreaming.RtspClient.HttpConnection
{
    public class HttpConnectionConfiguration
    {
        public HttpConnectionConfiguration(
            Uri uri,
            NetworkCredential credential,
            TimeSpan connectTimeout,
            TimeSpan keepConnectionTimeout,
            string userAgentName,
            bool allowBasicAuthentication,
            RemoteCertificateValidationCallback remoteCertificateValidationCallback,
            string interfaceId = null)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }
}
