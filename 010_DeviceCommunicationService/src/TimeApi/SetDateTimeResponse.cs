/*
 * Adds nothing to ResponseInfo: setting the date and time reports only status, reason and
 * validity.
 */
using System.Net;

namespace DeviceCommunication.Service.TimeApi
{
    /// <summary>
    /// Result of SetDateTime.
    /// </summary>
    public class SetDateTimeResponse : ResponseInfo
    {
        public SetDateTimeResponse(HttpStatusCode httpStatusCode, string reasonPhrase, bool isValid)
            : base(httpStatusCode, reasonPhrase, isValid)
        {
        }
    }
}
