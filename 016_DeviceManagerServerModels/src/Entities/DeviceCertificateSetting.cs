namespace DeviceManagerServer.Models.Entities
{
    /// <summary>
    /// Represents Table: <c>DeviceCertificateSetting</c>
    /// </summary>
    public class DeviceCertificateSetting
    {
        /// <summary>
        /// Represents Column: <c>DeviceId</c>
        /// </summary>
        public int? DeviceId { get; set; }

        /// <summary>
        /// Represents Column: <c>IsDot1XEnabled</c>
        /// </summary>
        public bool? IsDot1XEnabled { get; set; }

        /// <summary>
        /// Represents Column: <c>IsDot1XSupported</c>
        /// </summary>
        public bool? IsDot1XSupported { get; set; }

        /// <summary>
        /// Represents Column: <c>IsHttpsEnabled</c>
        /// </summary>
        public bool? IsHttpsEnabled { get; set; }

        /// <summary>
        /// Represents Column: <c>IsHttpsSupported</c>
        /// </summary>
        public bool? IsHttpsSupported { get; set; }

        /// <summary>
        /// Represents Column: <c>Dot1XClientCertificateIdentity</c>
        /// </summary>
        public string? Dot1XClientCertificateIdentity { get; set; }

        /// <summary>
        /// Represents Column: <c>HttpsServerCertificateIdentity</c>
        /// </summary>
        public string? HttpsServerCertificateIdentity { get; set; }

        /// <summary>
        /// Represents Column: <c>MaxEapolVersionSupported</c>
        /// </summary>
        public int MaxEapolVersionSupported { get; set; }

        /// <summary>
        /// Represents Column: <c>SoonestNotAfter</c>
        /// </summary>
        public DateTime? SoonestNotAfter { get; set; }

        /// <summary>
        /// Nullable along with DeviceId, so a settings row can exist without a device. This row
        /// carries the certificate identities and the earliest expiry date, SoonestNotAfter, for
        /// the device's HTTPS and 802.1X setup; null flags mean the state is unknown.
        /// </summary>
        public virtual Device? Device { get; set; }
    }
}
