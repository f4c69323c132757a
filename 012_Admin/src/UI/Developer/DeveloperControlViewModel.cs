/*
 * Holds the editable developer API settings for data binding. PopulateValues copies a
 * WebServiceSettings object into the bindable properties. Every assignment to DeveloperApiPort,
 * whether from the view or from PopulateValues, also recomputes the read-only RtspPort as that
 * port plus one. The constructor registers the port validators together with the
 * IsDeveloperApiEnabled flag. IsModificationsAllowed is not filled by PopulateValues and must be
 * set by the caller.
 */
using Admin.Data;
using Admin.UI.ValidationRules;
using Axis.UI.Mvvm;
using System.Globalization;
using System.Linq.Expressions;

namespace Admin.UI.Developer
{
    public class DeveloperControlViewModel : ViewModelBase, IDeveloperControlViewModel
    {
        public DeveloperControlViewModel()
        {
            this.RegisterValidators();
        }

        #region DeveloperApiPort Property
        public string DeveloperApiPort
        {
            get { return Property(() => this.DeveloperApiPort); }
            set
            {
                // The new text is stored before RtspPort is derived from it, so both properties
                // stay consistent after every set.
                this.Property(() => this.DeveloperApiPort, value);
                this.UpdateRtspPort(value);
            }
        }
        #endregion

        #region RtspPortProperty Property

        public string RtspPort
        {
            get { return Property(() => this.RtspPort); }
            private set { Property(() => this.RtspPort, value); }
        }
        #endregion

        #region IsMetadataExchangeEnabled Property
        public bool IsMetadataExchangeEnabled
        {
            get { return Property(() => this.IsMetadataExchangeEnabled); }
            set { Property(() => this.IsMetadataExchangeEnabled, value); }
        }
        #endregion

        #region IsSslEnabled Property
        public bool IsSslEnabled
        {
            get { return Property(() => this.IsSslEnabled); }
            set { Property(() => this.IsSslEnabled, value); }
        }
        #endregion

        #region IsDeveloperApiEnabled Property
        public bool IsDeveloperApiEnabled
        {
            get { return Property(() => this.IsDeveloperApiEnabled); }
            set { Property(() => this.IsDeveloperApiEnabled, value); }
        }
        #endregion

        #region IsModificationsAllowed Property
        public bool IsModificationsAllowed
        {
            get { return Property(() => this.IsModificationsAllowed); }
            set { Property(() => this.IsModificationsAllowed, value); }
        }
        #endregion

        #region Methods

        public void PopulateValues(WebServiceSettings webServiceSettings)
        {
            // Invariant culture keeps the port free of group separators, so UpdateRtspPort can
            // parse it back. For example, 8080 becomes "8080" and not "8,080".
            this.DeveloperApiPort = webServiceSettings.WebServicePort.ToString(CultureInfo.InvariantCulture);
            this.IsDeveloperApiEnabled = webServiceSettings.UseWebServices;
            this.IsMetadataExchangeEnabled = webServiceSettings.UseMetadataExchange;
            this.IsSslEnabled = webServiceSettings.UseSsl;
        }

        private void RegisterValidators()
        {
            // The upper bound of 65534 keeps the derived RTSP port, which is the API port plus
            // one, at most 65535.
            this.RegisterValidators(() => this.DeveloperApiPort, () => this.IsDeveloperApiEnabled, new NotEmptyStringValidation(Admin.Properties.Resources.Validation_NotEmptyPort), new PortValidation(65534, 1));
        }

        private void UpdateRtspPort(string serverPort)
        {
            // For example, "8080" gives an RtspPort of "8081". Empty or non-numeric text such as
            // "abc" blanks RtspPort instead of leaving a stale value.
            if (int.TryParse(serverPort, out int port))
            {
                // The increment changes only the local copy. The entered DeveloperApiPort text is
                // left as typed.
                this.RtspPort = (port += 1).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                this.RtspPort = string.Empty;
            }
        }

        #endregion

    }
}
