using System.Net;

namespace DeviceCommunication.Service
{
    /// <summary>
    /// What every device call reports: the HTTP status, its reason and whether the answer is valid.
    /// </summary>
    public class ResponseInfo
    {
        public ResponseInfo(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
        {
            HttpStatusCode = httpStatusCode;
            ReasonPhrase = reasonPhrase;
            IsValid = isValid;
        }

        public HttpStatusCode HttpStatusCode { get; }
        public string ReasonPhrase { get; }
        public bool IsValid { get; }
    }
}
