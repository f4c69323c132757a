/*
 * Maps the alarm entity to an AlarmResponse with one extension method, copying each scalar field
 * across and turning the entity's device alarm into a small DeviceAlarmResponse.
 */
namespace DeviceManagerServer.Controllers.Response;

/// <summary>
/// Carries only the device's MAC address and address, not the whole device alarm entity.
/// </summary>
public sealed class DeviceAlarmResponse
{
    public string MacAddress { get; set; }
    public string Address { get; set; }
}

public static class AlarmResponseExtensions
{
    /// <summary>
    /// Converts the Alarm entity to an AlarmResponse.
    /// </summary>
    /// <param name="alarm">The alarm to convert</param>
    /// <returns>The converted response</returns>
    public static AlarmResponse ToAlarmResponse(this Models.Entities.Alarm alarm)
    {
        // When the alarm has no device alarm, DeviceAlarm stays null instead of holding an empty
        // object.
        return new AlarmResponse
        {
            AlarmId = alarm.AlarmId,
            TimeStamp = alarm.TimeStamp,
            AlarmType = alarm.AlarmType,
            TriggerType = alarm.TriggerType,
            Title = alarm.Title,
            Description = alarm.Description,
            DeviceAlarm = alarm.DeviceAlarm == null
                ? null
                : new DeviceAlarmResponse
                {
                    MacAddress = alarm.DeviceAlarm.MacAddress,
                    Address = alarm.DeviceAlarm.Address,
                },
            RuleId = alarm.RuleId,
            RuleName = alarm.RuleName,
            AlarmProcedureId = alarm.AlarmProcedureId,
            Acknowledged = alarm.Acknowledged,
        };
    }
}
