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
            Credential = credential;
            ConnectTimeout = connectTimeout;
            KeepConnectionTimeout = keepConnectionTimeout;
            UserAgentName = userAgentName;
            AllowBasicAuthentication = allowBasicAuthentication;
            RemoteCertificateValidationCallback = remoteCertificateValidationCallback;
            InterfaceId = interfaceId;
        }

        public Uri Uri { get; }

        public NetworkCredential Credential { get; }

        public TimeSpan ConnectTimeout { get; }

        public TimeSpan KeepConnectionTimeout { get; }

        public string UserAgentName { get; }

        public bool AllowBasicAuthentication { get; }

        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; }

        public string InterfaceId { get; }
    }
}
