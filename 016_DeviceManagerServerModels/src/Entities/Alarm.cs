namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>Alarm</c>
    /// </summary>
    public class Alarm
    {
        /// <summary>
        /// Represents Column: <c>AlarmId</c>
        /// </summary>
        public required Guid AlarmId { get; set; }

        /// <summary>
        /// Represents Column: <c>TimeStamp</c>
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Represents Column: <c>AlarmType</c>
        /// </summary>
        public int AlarmType { get; set; }

        /// <summary>
        /// Represents Column: <c>TriggerType</c>
        /// </summary>
        public int TriggerType { get; set; }

        /// <summary>
        /// Represents Column: <c>Title</c>
        /// </summary>
        public string Title { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>Description</c>
        /// </summary>
        public string Description { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>RuleId</c>
        /// </summary>
        public int RuleId { get; set; }

        /// <summary>
        /// Represents Column: <c>RuleName</c>
        /// </summary>
        public string RuleName { get; set; } = null!;

        /// <summary>
        /// Represents Column: <c>AlarmProcedureId</c>
        /// </summary>
        public int AlarmProcedureId { get; set; }

        /// <summary>
        /// Represents Column: <c>Acknowledged</c>
        /// </summary>
        public bool Acknowledged { get; set; }

        /// <summary>
        /// Navigation to the matching DeviceAlarm row. It is declared non-null with null!, so code
        /// reading it before loading it sees null at runtime. Keep it in step with
        /// DeviceAlarm.Alarm, the other end of the same link.
        /// </summary>
        public virtual DeviceAlarm DeviceAlarm { get; set; } = null!;
    }
}
