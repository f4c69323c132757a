/*
 * View model contract for general server settings, covering the server, the proxy connection and
 * credentials, and telemetry. Callers can only read the members, except IsModificationsAllowed.
 * PopulateValues fills them from a ServerSettings object, and IsValid reports whether the values
 * entered pass.
 */
using Admin.Data;
using Axis.Net;
using Axis.UI.Mvvm;

namespace Admin.UI.General
{
    public interface IGeneralControlViewModel : IViewModelBase
    {
        string ServerHttpPort { get; }
        string ServerName { get; }
        ProxyType ProxyType { get; }
        string ProxyAddress { get; }
        string ProxyPort { get; }
        string ProxyUsername { get; }
        string ProxyPassword { get; }
        bool IsBypassingLocal { get; }
        string ProxyExceptions { get; }
        bool IsTelemetryEnabled { get; }
        bool IsModificationsAllowed { get; set; }
        bool IsValid { get; }

        void PopulateValues(ServerSettings serverSettings);
    }
}
