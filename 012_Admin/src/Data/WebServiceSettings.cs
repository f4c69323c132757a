/*
 * Holds the web service switches and port as plain settable properties.
 */
namespace Admin.Data
{
    public class WebServiceSettings
    {
        public bool UseWebServices { get; set; }

        public int WebServicePort { get; set; }

        public bool UseSsl { get; set; }

        public bool UseMetadataExchange { get; set; }
    }
}
