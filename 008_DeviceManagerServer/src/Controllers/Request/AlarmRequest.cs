/*
 * Binds incoming alarm data and turns it into an Alarm entity. AlarmRequest holds the alarm fields
 * and an optional nested DeviceAlarmRequest. ToAlarm copies each field one to one, and it builds a
 * DeviceAlarm only when the nested part is present, so the MAC address and address travel with the
 * alarm only when a device is named.
 */
using System;

namespace DeviceManagerServer.Controllers.Request
{
    public class AlarmRequest
    {
        public Guid AlarmId { get; set; }
        public DateTime TimeStamp { get; set; }
        public int AlarmType { get; set; }
        public int TriggerType { get; set; }
        public string? Title { get; set; }
        public string? Description { get; set; }
        public int RuleId { get; set; }
        public string? RuleName { get; set; }
        public int AlarmProcedureId { get; set; }
        public bool Acknowledged { get; set; }
        /// <summary>
        /// Optional; when null, ToAlarm leaves the entity's DeviceAlarm null rather than creating
        /// an empty one with null MAC address and address.
        /// </summary>
        public DeviceAlarmRequest? DeviceAlarm { get; set; }
    }
    
    public sealed class DeviceAlarmRequest
    {
        public string? MacAddress { get; set; }
        public string? Address { get; set; }
    }

    public static class AlarmRequestExtensions
    {
        /// <summary>
        /// Builds a new entity on each call, and no field is validated, trimmed or defaulted here,
        /// so the entity carries whatever the client sent.
        /// </summary>
        public static Models.Entities.Alarm ToAlarm(this AlarmRequest request)
        {
            return new Models.Entities.Alarm
            {
                AlarmId = request.AlarmId,
                TimeStamp = request.TimeStamp,
                AlarmType = request.AlarmType,
                TriggerType = request.TriggerType,
                Title = request.Title,
                Description = request.Description,
                RuleId = request.RuleId,
                RuleName = request.RuleName,
                AlarmProcedureId = request.AlarmProcedureId,
                Acknowledged = request.Acknowledged,
                DeviceAlarm = request.DeviceAlarm is not null
                    ? new Models.Entities.DeviceAlarm
                    {
                        MacAddress = request.DeviceAlarm.MacAddress,
                        Address = request.DeviceAlarm.Address,
                    }
                    : null,
            };
        }
    }
}
