namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceNetworkSetting</c>
    /// </summary>
    public class DeviceNetworkSetting
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int? DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>IsUsingDhcp</c>
        /// </summary>
        public bool? IsUsingDhcp { get; set; }

        /// <summary>
        /// Represents Column: <c>StaticIpAddress</c>
        /// </summary>
        public string? StaticIpAddress { get; set; }

        /// <summary>
        /// Represents Column: <c>StaticSubnetMask</c>
        /// </summary>
        public string? StaticSubnetMask { get; set; }

        /// <summary>
        /// Represents Column: <c>StaticDefaultRouter</c>
        /// </summary>
        public string? StaticDefaultRouter { get; set; }

        /// <summary>
        /// Represents Column: <c>StaticPrefixLength</c>
        /// </summary>
        public int? StaticPrefixLength { get; set; }

        /// <summary>
        /// Represents Column: <c>CurrentPrefixLength</c>
        /// </summary>
        public int? CurrentPrefixLength { get; set; }

        /// <summary>
        /// Represents Column: <c>CurrentIpAddress</c>
        /// </summary>
        public string? CurrentIpAddress { get; set; }

        /// <summary>
        /// Represents Column: <c>CurrentSubnetMask</c>
        /// </summary>
        public string? CurrentSubnetMask { get; set; }

        /// <summary>
        /// Represents Column: <c>CurrentDefaultRouter</c>
        /// </summary>
        public string? CurrentDefaultRouter { get; set; }

        /// <summary>
        /// Static values are the configured ones; Current values are what the device reports in
        /// use, and they may differ when IsUsingDhcp is true. Nullable along with DeviceId.
        /// </summary>
        public virtual Device? Device { get; set; }
    }
}
