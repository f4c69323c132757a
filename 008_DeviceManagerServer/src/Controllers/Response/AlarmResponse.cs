/*
 * Serializable alarm payload with optional details of the device that raised it.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.Controllers.Response;

public class AlarmResponse
{
    /// <summary>
    /// System.Text.Json writes lower order values first, so all these properties, at -1, come
    /// before any property left at the default order of zero, including any declared in a derived
    /// type.
    /// </summary>
    [JsonPropertyOrder(-1)]
    public Guid AlarmId { get; set; }
    
    [JsonPropertyOrder(-1)]
    public DateTime TimeStamp { get; set; }
    
    [JsonPropertyOrder(-1)]
    public int AlarmType { get; set; }
    
    [JsonPropertyOrder(-1)]
    public int TriggerType { get; set; }
    
    [JsonPropertyOrder(-1)]
    public string Title { get; set; } = null!;
    
    [JsonPropertyOrder(-1)]
    public string Description { get; set; } = null!;
    
    [JsonPropertyOrder(-1)]
    public int RuleId { get; set; }
    
    [JsonPropertyOrder(-1)]
    public string RuleName { get; set; } = null!;
    
    [JsonPropertyOrder(-1)]
    public int AlarmProcedureId { get; set; }
    
    [JsonPropertyOrder(-1)]
    public bool Acknowledged { get; set; }
    
    [JsonPropertyOrder(-1)]
    public DeviceAlarmResponse? DeviceAlarm { get; set; }
}
