/*
 * Opens help when the user presses the WPF Help command anywhere in the UI. After
 * RegisterHelpCommandHandler is called, every FrameworkElement routes Help to ExecuteShowHelp.
 * That handler picks one of three paths. For the EntryReaders product it uses the online help
 * service and falls back to a QR-code dialog. For other products it opens a localized web manual
 * when the machine is online. Otherwise it opens a bundled local HTML file in the default browser.
 * The Topic anchor is appended as the fragment on both the web and the local targets.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Admin.Help.Private;
using Axis.Core.DependencyInjection;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using CA.Core.ApplicationSettings;
using CA.Core.Help;
using CA.Core.Localization;
using CA.Core.Net;
using CA.Core.Web;

namespace Admin.Help
{
    [SingleInstance]
    public class AdminHelpService : IAdminHelpService
    {
        /// <summary>
        /// Fragment appended after '#' in both the online URL and the offline file URL, so the
        /// manual opens at this section.
        /// </summary>
        private const string Topic = "t10128906";

        private readonly IViewService viewService;
        private readonly IInternetAvailabilityService internetAvailabilityService;
        private readonly IOnlineHelpService onlineHelpService;
        private readonly ILocalizationService localizationService;
        private readonly IProductInformation productInformation;
        private readonly IAdminHelpQrDialogViewModel helpQrDialogViewModel;

        /// <summary>
        /// Guards ShowAdmOnlineHelpAsync against a second Help press while an earlier request is
        /// still awaiting.
        /// </summary>
        private bool helpManualIsShowing;

        public AdminHelpService(
            IViewService viewService,
            IInternetAvailabilityService internetAvailabilityService,
            IOnlineHelpService onlineHelpService,
            ILocalizationService localizationService,
            IProductInformation productInformation,
            IAdminHelpQrDialogViewModel helpQrDialogViewModel)
        {
            this.internetAvailabilityService = internetAvailabilityService;
            this.onlineHelpService = onlineHelpService;
            this.localizationService = localizationService;
            this.productInformation = productInformation;
            this.viewService = viewService;
            this.helpQrDialogViewModel = helpQrDialogViewModel;
        }

        public void RegisterHelpCommandHandler()
        {
            // A class binding on FrameworkElement makes Help reach ExecuteShowHelp from any
            // element, so no window needs its own binding; calling this more than once adds more
            // bindings.
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(ApplicationCommands.Help, ExecuteShowHelp));
        }

        private void ExecuteShowHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // EntryReaders products never use the locale or internet check below; the returned
            // task is not awaited here.
            if (productInformation.AxisProduct == AxisProduct.EntryReaders)
            {
                ShowAdmOnlineHelpAsync().FailOnFaulted();
                return;
            }

            var localeString = localizationService.GetLanguageCodeSetting();
            if (internetAvailabilityService.IsConnectedToInternet)
            {
                // The five-letter code is lowercased with the invariant culture so the URL path
                // segment does not depend on the current UI culture.
                var languageCodeNoDash = LanguageCodeHelper.GetFiveLetterLanguageCode(localeString).ToLower(CultureInfo.InvariantCulture);
                var helpUrl =
                    String.Format(CultureInfo.InvariantCulture,
                        "{0}/{1}/products/online-manual/34074-t10122292#{2}", "https://www.vendor.example", languageCodeNoDash, Topic);
                System.Diagnostics.Process.Start(helpUrl);
                Log.Info("ControlEvent - Opening help address: {0}", helpUrl); 
            }
            else
            {
                // Only reached when the internet check reports no connection; the locale string is
                // passed through unchanged.
                ShowAcsOfflineHelp(localeString);
            }
        }

        private static void ShowAcsOfflineHelp(string locale)
        {
            // Throws if the locale is not a culture .NET recognizes; a valid one such as "de-DE"
            // gives "Help/de.html".
            var culture = CultureInfo.CreateSpecificCulture(locale);
            var htmlDocument = String.Format(CultureInfo.InvariantCulture, "Help/{0}.html", culture.TwoLetterISOLanguageName);

            // The path is relative to the process's current directory; when no file exists for the
            // language, English is used.
            if (!File.Exists(htmlDocument))
            {
                htmlDocument = "Help/en.html";
            }

            var browser = WebBrowserHelper.GetSystemDefaultBrowser();
            // Default form quotes the full path so that a path containing spaces stays one
            // argument for browsers other than Internet Explorer.
            var argumentFormat = "file://\"{0}\"#{1}";
            if (browser == WebBrowserHelper.InternetExplorer)
            {
                // IE does not accept filepath with quote marks, but if chrome is used then
                // it must have quotes if there are whitespaces in the destination path
                argumentFormat = "file://{0}#{1}";
            }

            var arguments = String.Format(CultureInfo.InvariantCulture, argumentFormat, Path.GetFullPath(htmlDocument), Topic);

            try
            {
                // A Win32Exception here (for example, the browser executable cannot be launched)
                // falls through to a second attempt with Internet Explorer.
                System.Diagnostics.Process.Start(browser, arguments);
            }
            catch (Win32Exception)
            {
                // InternetExplorer needs to use missing quote marks.
                arguments = String.Format(CultureInfo.InvariantCulture, "file://{0}#{1}", Path.GetFullPath(htmlDocument), Topic);

                System.Diagnostics.Process.Start(WebBrowserHelper.InternetExplorer, arguments);
            }
        }

        private async Task ShowAdmOnlineHelpAsync()
        {
            if (helpManualIsShowing)
            {
                return;
            }

            // Set before the await and cleared in finally, so a faulted open still lets later Help
            // requests run.
            helpManualIsShowing = true;

            try
            {
                await OpenAdmOnlineHelpAsync();
            }
            finally
            {
                helpManualIsShowing = false;
            }
        }

        private async Task OpenAdmOnlineHelpAsync()
        {
            // Read before the open attempt so that the same URI is logged and, on failure, shown
            // in the QR dialog.
            var helpManualUri = onlineHelpService.OnlineManualUri;

            var result = await onlineHelpService.TryOpenOnlineManualAsync();
            if (result)
            {
                Log.Info("ControlEvent - Opening help address: {0}", helpManualUri.AbsoluteUri); 
                return;
            }

            // The dialog view model is shared and re-initialized on each fallback, overwriting the
            // previous product name, URL and QR image.
            this.helpQrDialogViewModel.Initialize(this.productInformation.ProductDisplayName, helpManualUri);

            // Application.Current can be null outside a running WPF application, in which case a
            // null owner is passed.
            var view = Application.Current?.MainWindow;
            viewService.ShowDialog<HelpQrDialog>(view, this.helpQrDialogViewModel);

            Log.Info("ControlEvent - Showing offline help QR dialog for: {0}", helpManualUri.AbsoluteUri);
        }
    }
}
