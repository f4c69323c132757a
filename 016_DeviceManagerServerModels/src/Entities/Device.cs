namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>Device</c>
    /// </summary>
    public class Device
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>Macaddress</c>
        /// </summary>
        public string? Macaddress { get; set; }

        /// <summary>
        /// Represents Column: <c>Model</c>
        /// </summary>
        public string? Model { get; set; }

        /// <summary>
        /// Represents Column: <c>Manufacturer</c>
        /// </summary>
        public string? Manufacturer { get; set; }

        /// <summary>
        /// Represents Column: <c>FirmwareVersion</c>
        /// </summary>
        public string? FirmwareVersion { get; set; }

        /// <summary>
        /// Represents Column: <c>Address</c>
        /// </summary>
        public string? Address { get; set; }

        /// <summary>
        /// Represents Column: <c>ApiMode</c>
        /// </summary>
        public int? ApiMode { get; set; }

        /// <summary>
        /// Represents Column: <c>Hostname</c>
        /// </summary>
        public string? Hostname { get; set; }

        /// <summary>
        /// Represents Column: <c>HttpPort</c>
        /// </summary>
        public int? HttpPort { get; set; }

        /// <summary>
        /// Represents Column: <c>HttpsPort</c>
        /// </summary>
        public int? HttpsPort { get; set; }

        /// <summary>
        /// Represents Column: <c>SecurityMode</c>
        /// </summary>
        public int? SecurityMode { get; set; }

        /// <summary>
        /// Represents Column: <c>DeviceUsername</c>
        /// </summary>
        public string? DeviceUsername { get; set; }

        /// <summary>
        /// Represents Column: <c>DevicePassword</c>
        /// </summary>
        public string? DevicePassword { get; set; }

        /// <summary>
        /// Represents Column: <c>InterfaceId</c>
        /// </summary>
        public string? InterfaceId { get; set; }

        /// <summary>
        /// Represents Column: <c>ProductType</c>
        /// </summary>
        public string? ProductType { get; set; }

        /// <summary>
        /// Collection navigations start as empty lists so callers can add to them without a null
        /// check; an empty list on a loaded device can also mean the relation was never included in
        /// the query.
        /// </summary>
        public virtual ICollection<AccessControl> Accesscontrols { get; set; } = new List<AccessControl>();

        /// <summary>
        /// The optional one-to-one details below are nullable, so a device may lack any of them.
        /// Code must check for null rather than assume each device has a row in every detail table.
        /// </summary>
        public virtual DeviceCertificateSetting? DeviceCertificateSetting { get; set; }

        public virtual ICollection<DeviceTag> DeviceTags { get; set; } = new List<DeviceTag>();

        public virtual DeviceNetworkSetting? DeviceNetworkSetting { get; set; }

        /// <summary>
        /// Restore point snapshots taken of this device, one per capture.
        /// </summary>
        public virtual ICollection<RestorePointDevice> RestorePoints { get; set; } = new List<RestorePointDevice>();

        public virtual TriggerCapability? TriggerCapability { get; set; }

        public virtual VapixProperty? VapixProperty { get; set; }

        /// <summary>
        /// Null both when no warranty row exists and when it was not loaded.
        /// </summary>
        public virtual DeviceWarranty? DeviceWarranty { get; set; }

        public virtual DeviceStrictSecurityMode? DeviceStrictSecurityMode { get; set; }
    }
}
