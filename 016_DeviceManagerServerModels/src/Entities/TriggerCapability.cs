namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>TriggerCapability</c>
    /// </summary>
    public class TriggerCapability
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>HasCrossLine</c>
        /// </summary>
        public bool HasCrossLine { get; set; }

        /// <summary>
        /// Represents Column: <c>HasDeviceEventSupport</c>
        /// </summary>
        public bool HasDeviceEventSupport { get; set; }

        /// <summary>
        /// Represents Column: <c>HasTampering</c>
        /// </summary>
        public bool HasTampering { get; set; }

        /// <summary>
        /// Non-null because DeviceId is a required int. The flags default to false, so a row that
        /// was never filled reads as no support.
        /// </summary>
        public virtual Device Device { get; set; } = null!;
    }
}
