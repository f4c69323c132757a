using System.Net;

namespace DeviceCommunication.Service.TimeApi
{
    /// <summary>
    /// Result of SetPosixTimeZone.
    /// </summary>
    public class SetPosixTimeZoneResponse : ResponseInfo
    {
        /// <summary>
        /// Adds nothing to ResponseInfo: setting the POSIX time zone reports only status, reason
        /// and validity.
        /// </summary>
        public SetPosixTimeZoneResponse(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
        }
    }
}
