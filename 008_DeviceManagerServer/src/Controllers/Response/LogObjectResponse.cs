/*
 * Shapes a stored log entry and its key-value lines for API responses. The extension copies the
 * log's scalar fields and projects each LogKeyValue into a LogKeyValueResponse, producing a list
 * separate from the entity's collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceManagerServer.Controllers.Response
{
    public class LogObjectResponse
    {
        public int LogId { get; set; }
        public DateTime? TimeStamp { get; set; }
        public int? LogType { get; set; }
        /// <summary>
        /// Starts as an empty list so a response built without mapping never has a null collection.
        /// </summary>
        public ICollection<LogKeyValueResponse> LogKeyValues { get; set; } = new List<LogKeyValueResponse>();
    }

    public class LogKeyValueResponse
    {
        public int KeyValueId { get; set; }
        public int? Key { get; set; }
        public string? Value { get; set; }
        public int? LogId { get; set; }
    }

    public static class LogObjectResponseExtensions
    {
        /// <summary>
        /// Requires log.LogKeyValues to be non-null; ToList runs the projection at call time, so
        /// later changes to the entity's collection do not show up in the response.
        /// </summary>
        public static LogObjectResponse ToLogObjectResponse(this Models.Entities.LogObject log)
        {
            return new LogObjectResponse
            {
                LogId = log.LogId,
                TimeStamp = log.TimeStamp,
                LogType = log.LogType,
                LogKeyValues = log.LogKeyValues.Select(kv => new LogKeyValueResponse
                {
                    KeyValueId = kv.KeyValueId,
                    Key = kv.Key,
                    Value = kv.Value,
                    LogId = kv.LogId
                }).ToList()
            };
        }
    }
}
