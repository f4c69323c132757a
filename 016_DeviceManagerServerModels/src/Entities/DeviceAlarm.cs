namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceAlarm</c>
    /// </summary>
    public class DeviceAlarm
    {
        /// <summary>
        /// Represents Column: <c>AlarmId</c>
        /// </summary>
        public Guid? AlarmId { get; set; }

        /// <summary>
        /// Represents Column: <c>MacAddress</c>
        /// </summary>
        public string? MacAddress { get; set; }

        /// <summary>
        /// Represents Column: <c>Address</c>
        /// </summary>
        public string? Address { get; set; }

        /// <summary>
        /// Nullable because AlarmId is nullable; a row with no AlarmId has no alarm to reach.
        /// </summary>
        public virtual Alarm? Alarm { get; set; }
    }
}
