/*
 * Holds the general server settings for binding: the server name, the HTTP and derived TCP ports,
 * the proxy configuration, telemetry and the certificate id. The constructor registers validators,
 * takes the certificate id from the service status and keeps it current through its change event,
 * and builds the clipboard copy command. PopulateValues copies a ServerSettings object in. Setting
 * ServerHttpPort always rewrites ServerTcpPort as the HTTP port plus two. The proxy validators are
 * registered with a check that is true only for a manual proxy.
 */
using Admin.Data;
using Admin.Process;
using Admin.UI.ValidationRules;
using Axis.Net;
using Axis.UI.Mvvm;
using CA.Core.ApplicationSettings;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;

namespace Admin.UI.General
{
    public class GeneralControlViewModel : ViewModelBase, IGeneralControlViewModel
    {
        /// <summary>
        /// Shown in place of the certificate id whenever the service status reports none (null).
        /// </summary>
        private const string EmptyCertificateId = "-";
        private readonly IProductInformation productInformation;
        private readonly IServiceStatus serviceStatus;

        public GeneralControlViewModel(IProductInformation productInformation, IServiceStatus serviceStatus)
        {
            this.productInformation = productInformation;
            this.serviceStatus = serviceStatus;
            this.RegisterValidators();

            // The initial value follows the same null-to-"-" rule as HandleCertificateIdChanged,
            // so the display matches before and after the first change event.
            this.CertificateId = this.serviceStatus.CertificateId ?? EmptyCertificateId;
            this.serviceStatus.CertificateIdChanged += HandleCertificateIdChanged;
            // Copies the id as currently displayed, which is "-" when the service reports none.
            this.CopyCertificateIdCommand = new RelayCommand(() => Clipboard.SetText(CertificateId));
        }

        #region Commands

        public ICommand CopyCertificateIdCommand { get; private set; }

        #endregion

        #region ServerHttpPort Property
        public string ServerHttpPort
        {
            get { return Property(() => this.ServerHttpPort); }
            set
            {
                this.Property(() => this.ServerHttpPort, value);
                // Runs on every set, including the one in PopulateValues, so ServerTcpPort never
                // lags behind the HTTP port.
                this.UpdateDependentPorts(value);
            }
        }
        #endregion
        #region ServerTcpPort
        public string ServerTcpPort
        {
            get { return Property(() => this.ServerTcpPort); }
            private set { Property(() => this.ServerTcpPort, value); }
        }
        #endregion

        #region ServerName Property
        public string ServerName
        {
            get { return Property(() => this.ServerName); }
            set { Property(() => this.ServerName, value); }
        }
        #endregion

        #region CertificateId Property
        public string CertificateId
        {
            get => Property(() => this.CertificateId);
            set => Property(() => this.CertificateId, value);
        }
        #endregion

        #region ServerVersion
        public string ServerVersion
        {
            // The value is read straight from the product information on every get and is never
            // stored in this view model.
            get { return this.productInformation.ProductVersion; }
        }
        #endregion

        #region ProxyType Property
        public ProxyType ProxyType
        {
            get { return Property(() => this.ProxyType); }
            set { Property(() => this.ProxyType, value); }
        }
        #endregion

        #region ProxyAddress Property
        public string ProxyAddress
        {
            get { return Property(() => this.ProxyAddress); }
            set { Property(() => this.ProxyAddress, value); }
        }
        #endregion

        #region ProxyPort Property

        public string ProxyPort
        {
            get { return Property(() => this.ProxyPort); }
            set { Property(() => this.ProxyPort, value); }
        }
        #endregion

        #region ProxyUsername Property
        public string ProxyUsername
        {
            get { return Property(() => this.ProxyUsername); }
            set { Property(() => this.ProxyUsername, value); }
        }
        #endregion

        #region ProxyPassword Property
        public string ProxyPassword
        {
            get { return Property(() => this.ProxyPassword); }
            set { Property(() => this.ProxyPassword, value); }
        }
        #endregion

        #region IsBypassingLocal Property
        public bool IsBypassingLocal
        {
            get { return Property(() => this.IsBypassingLocal); }
            set { Property(() => this.IsBypassingLocal, value); }
        }
        #endregion

        #region ProxyExceptions Property
        public string ProxyExceptions
        {
            get { return Property(() => this.ProxyExceptions); }
            set { Property(() => this.ProxyExceptions, value); }
        }
        #endregion

        #region IsTelemetryEnabled Property
        public bool IsTelemetryEnabled
        {
            get { return Property(() => this.IsTelemetryEnabled); }
            set { Property(() => this.IsTelemetryEnabled, value); }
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
        public void PopulateValues(ServerSettings serverSettings)
        {
            this.IsTelemetryEnabled = serverSettings.Telemetry;
            this.ProxyType = serverSettings.ProxyType;
            this.IsBypassingLocal = serverSettings.ProxyBypass;
            this.ProxyAddress = serverSettings.Proxy;
            this.ProxyExceptions = serverSettings.ProxyExceptions;
            this.ProxyPort = serverSettings.ProxyPort.ToString();
            this.ProxyUsername = serverSettings.ProxyUsername;
            this.ProxyPassword = serverSettings.ProxyPassword;
            this.ServerName = serverSettings.ServerFriendlyName;
            // Setting this also fills ServerTcpPort through UpdateDependentPorts.
            this.ServerHttpPort = serverSettings.ServerPort.ToString(CultureInfo.InvariantCulture);
        }

        private void UpdateDependentPorts(string serverPort)
        {
            // For example, "8080" gives a TCP port of "8082". Text that is not a number gives an
            // empty TCP port.
            if (int.TryParse(serverPort, out int port))
            {
                this.ServerTcpPort = (port + 2).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                this.ServerTcpPort = string.Empty;
            }
        }

        private void RegisterValidators()
        {
            // The range 1024 to 65533 keeps the derived TCP port, which is the HTTP port plus two,
            // at most 65535.
            this.RegisterValidators(() => this.ServerHttpPort, new NotEmptyStringValidation(Admin.Properties.Resources.Validation_NotEmptyPort), new PortValidation(65533, 1024));
            this.RegisterValidators(() => this.ServerName, new NotEmptyStringValidation(Admin.Properties.Resources.Validation_NotEmptyServerName));
            // The proxy address, port and exceptions are all registered with ValidateForHttpProxy,
            // which ties their rules to the manual proxy type.
            this.RegisterValidators(() => this.ProxyAddress, ValidateForHttpProxy, new NotEmptyStringValidation(Admin.Properties.Resources.Validation_NotEmptyAddress), new AddressValidation());
            this.RegisterValidators(() => this.ProxyPort, ValidateForHttpProxy, new NotEmptyStringValidation(Admin.Properties.Resources.Validation_NotEmptyPort), new PortValidation(65535, 1));
            // Unlike the proxy address and port, the exceptions list has no not-empty rule and
            // gets only URL validation.
            this.RegisterValidators(() => this.ProxyExceptions, ValidateForHttpProxy, new UrlsValidation());
        }

        private bool ValidateForHttpProxy()
        {
            // True only for ManualProxy. Every other proxy type returns false.
            return this.ProxyType == Axis.Net.ProxyType.ManualProxy;
        }

        #endregion

        private void HandleCertificateIdChanged(object sender, EventArgs args)
        {
            this.CertificateId = serviceStatus.CertificateId ?? EmptyCertificateId;
        }
    }
}
