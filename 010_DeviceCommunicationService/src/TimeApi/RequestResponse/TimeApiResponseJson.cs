using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.TimeApi.RequestResponse
{
    /// <summary>
    /// A time.cgi answer: data on success, error when the device refuses the call.
    /// </summary>
    public class TimeApiResponseJson
    {
        [JsonPropertyName("data")]
        public TimeApiDataJson Data { get; set; }

        [JsonPropertyName("error")]
        public TimeApiErrorJson Error { get; set; }
    }

    /// <summary>
    /// The data fields read: the UTC time of getDateTimeInfo and the POSIX time zone of getDateTimeInfo and
    /// setPosixTimeZone; setDateTime answers an empty object.
    /// </summary>
    public class TimeApiDataJson
    {
        [JsonPropertyName("dateTime")]
        public string DateTime { get; set; }

        [JsonPropertyName("posixTimeZone")]
        public string PosixTimeZone { get; set; }
    }
}
