// Stand-in for the maker's CA.Core library: WebBrowserHelper, the system's default browser read from the Windows registry.
using System;
using Microsoft.Win32;

namespace CA.Core.Web
{
    public static class WebBrowserHelper
    {
        public const string InternetExplorer = "iexplore.exe";

        /// <summary>
        /// The executable of the user's http handler; Internet Explorer when none is registered.
        /// </summary>
        public static string GetSystemDefaultBrowser()
        {
            try
            {
                var progId = Registry.GetValue(
                    @"HKEY_CURRENT_USER\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice",
                    "ProgId", null) as string;
                var command = progId == null
                    ? null
                    : Registry.GetValue(@"HKEY_CLASSES_ROOT\" + progId + @"\shell\open\command", null, null) as string;
                if (string.IsNullOrWhiteSpace(command))
                {
                    return InternetExplorer;
                }

                command = command.Trim();
                return command.StartsWith("\"", StringComparison.Ordinal)
                    ? command.Substring(1, command.IndexOf('"', 1) - 1)
                    : command.Split(' ')[0];
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                return InternetExplorer;
            }
        }
    }
}
