namespace AcsCore.VapixMediaStreaming
{
    using System.Net.Security;

    /// <summary>
    /// Class that let's us specify the key properties of how to communicate with a VAPIX camera for live viewing.
    /// </summary>
    public class AxisCamera
    {
        /// <summary>
        /// Leaves the certificate callback null, so HTTPS connections get whatever validation the
        /// connection layer applies when no custom callback is given.
        /// </summary>
        public AxisCamera(
            string address,
            int videoSource,
            int httpPort,
            int httpsPort,
            int? firmwareGeneration,
            string userName,
            string password,
            string interfaceId,
            SchemaMode schemaMode)
            : this(address, videoSource, httpPort, httpsPort, firmwareGeneration, userName, password, interfaceId, schemaMode, null)
        {
        }

        /// <summary>
        /// Every value is stored as given with no validation; a null address or credentials only
        /// fail later, when a URL or connection is built.
        /// </summary>
        public AxisCamera(
            string address,
            int videoSource,
            int httpport,
            int httpsPort,
            int? firmwareGeneration,
            string userName,
            string password,
            string interfaceId,
            SchemaMode schema,
            RemoteCertificateValidationCallback remoteCertificateValidationCallback)
        {
            this.Address = address;
            this.VideoSource = videoSource;
            this.HttpPort = httpport;
            this.HttpsPort = httpsPort;
            this.FirmwareGeneration = firmwareGeneration;
            this.UserName = userName;
            this.Password = password;
            this.InterfaceId = interfaceId;
            this.Schema = schema;
            // May be null; it is handed unchanged to the HTTP connection configuration and only
            // matters when Schema is Https.
            this.RemoteCertificateValidationCallback = remoteCertificateValidationCallback;
        }

        /// <summary>
        /// Gets or sets IP/Host name.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets HTTP port.
        /// </summary>
        public int HttpPort { get; set; }

        /// <summary>
        /// Gets or sets HTTPS port.
        /// </summary>
        public int HttpsPort { get; set; }

        /// <summary>
        /// Gets or sets VAPIX video source.
        /// </summary>
        public int VideoSource { get; set; }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets optional interface Id for the connection to the camera.
        /// </summary>
        public string InterfaceId { get; set; }

        /// <summary>
        /// Gets or sets optional firmware generation (major version) for the camera.
        /// </summary>
        public int? FirmwareGeneration { get; set; }

        /// <summary>
        /// Gets or sets the expected protocol schema (HTTP or HTTPS).
        /// </summary>
        public SchemaMode Schema { get; set; }

        /// <summary>
        /// Gets or sets a custom certificate validation.
        /// </summary>
        public RemoteCertificateValidationCallback RemoteCertificateValidationCallback { get; set; }

        /// <summary>
        /// Gets schema enum in lowercase string.
        /// </summary>
        /// <returns>Schema lower cased string.</returns>
        public string GetSchemaValue()
        {
            // Any value other than Https, including undefined enum values, yields "http", so the
            // scheme never comes out as anything else.
            return this.Schema == SchemaMode.Https ? "https" : "http";
        }
    }
}
