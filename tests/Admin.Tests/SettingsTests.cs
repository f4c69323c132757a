/*
 * Checks two admin settings jobs: a defaults command that passes a server settings and web service
 * settings pair to its callback, and the general view model's error check on the proxy address.
 * The defaults test registers IServerDefaultValues with SettingsService before it builds and runs
 * the command. The proxy test reads the error through IDataErrorInfo.
 */
using AcmConfig.ApplicationSettings;
using Admin.Data;
using Admin.UI.Commands;
using Admin.UI.General;
using Axis.Net;
using CA.Core;
using CA.Core.ApplicationSettings;
using System.ComponentModel;
using Xunit;

namespace Admin.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The defaults job: the command hands 006's default values to the tabs; with no developer
        /// API the web service settings are null.
        /// </summary>
        [Fact]
        public void DefaultValuesCommand_HandsOnTheServerDefaults()
        {
            var productInformation = new AcmProductInformation(AxisProductType.Acm);
            SettingsService.Register<IServerDefaultValues>(new AcmServerDefaultValues(new AcmLocations(productInformation)));
            // server starts null and web starts non-null, so the asserts prove the callback ran
            // and assigned both. Without the callback, the first assert would fail on server, and
            // web ends null only when the callback overwrote it.
            ServerSettings server = null;
            WebServiceSettings web = new WebServiceSettings();
            var command = new DefaultValuesCommand(() => true, (s, w) => { server = s; web = w; }, new AdminConfiguration(productInformation));

            command.Execute(null);

            Assert.Equal(55762, server.ServerPort);
            Assert.Equal(ProxyType.Autoconfigure, server.ProxyType);
            Assert.Equal(14, server.BackupCount);
            Assert.Null(web);
        }

        /// <summary>
        /// The proxy fields are checked only for a manual proxy.
        /// </summary>
        [Theory]
        [InlineData(ProxyType.ManualProxy, "no host!", true)]
        [InlineData(ProxyType.ManualProxy, "proxy.example.com", false)]
        [InlineData(ProxyType.Autoconfigure, "no host!", false)]
        public void ProxyAddress_IsValidatedForAManualProxyOnly(ProxyType proxyType, string address, bool hasError)
        {
            var viewModel = new GeneralControlViewModel(null, new FakeServiceStatus()) { ProxyType = proxyType, ProxyAddress = address };

            // The IDataErrorInfo indexer takes a property name and returns that property's error
            // text. A null result means no error, which is the case hasError is compared against.
            var error = ((IDataErrorInfo)viewModel)[nameof(GeneralControlViewModel.ProxyAddress)];

            Assert.Equal(hasError, error != null);
        }
    }
}
