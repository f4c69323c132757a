using System.Net;

namespace DeviceCommunication.Service.TimeApi
{
    /// <summary>
    /// Result of GetDateTimeInfo: the device's date and time and its time zone.
    /// </summary>
    public class GetDateTimeInfoResponse : ResponseInfo
    {
        public GetDateTimeInfoResponse(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid, string dateTime, string timeZone)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
            DateTime = dateTime;
            TimeZone = timeZone;
        }

        public string DateTime { get; }
        public string TimeZone { get; }
    }
}
