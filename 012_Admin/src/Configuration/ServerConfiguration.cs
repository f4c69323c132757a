/*
 * Resolves each server admin setting by taking the stored value when it has one and otherwise a
 * default from IServerDefaultValues. Both settings objects are fetched from SettingsService once
 * per instance by field initializers, which run before the constructor. Backup count is also
 * clamped to bounds. Proxy port has no default and treats 0 as unset. The server port comes from
 * the incoming ports settings, not the admin settings.
 */
using System;
using Axis.Core.DependencyInjection;
using CA.Core.ApplicationSettings;

namespace Admin.Configuration
{
    [SingleInstance]
    public class ServerConfiguration : IServerConfiguration
    {
        /// <summary>
        /// The provider is called once, with false, and its result is kept for the life of this
        /// object.
        /// </summary>
        public ServerConfiguration(Func<bool, IIncomingPortsSettings> incomingPortsSettingsProvider)
        {
            this.incomingPortsSettings = incomingPortsSettingsProvider(false);
        }

        public bool DeterminTelemetry()
        {
            return Determine(this.serverSettings.GetTelemetry(), this.serverDefaultValues.DefaultTelemetry);
        }

        /// <summary>
        /// A missing value falls back to the default, and the result is then clamped either way.
        /// Example: with bounds 1 and 10, a stored 50 gives 10, a stored 0 gives 1 and a stored 4
        /// stays 4.
        /// </summary>
        public int DetermineBackupCount()
        {
            var backupCount = Determine(
                this.serverSettings.GetBackupCount(), this.serverDefaultValues.DefaultBackupCount);

            if (backupCount < this.serverDefaultValues.MinBackupCount)
            {
                backupCount = this.serverDefaultValues.MinBackupCount;
            }
            if (backupCount > this.serverDefaultValues.MaxBackupCount)
            {
                backupCount = this.serverDefaultValues.MaxBackupCount;
            }

            return backupCount;
        }

        public string DetermineBackupDirectory()
        {
            return Determine(this.serverSettings.GetBackupDirectory(), this.serverDefaultValues.DefaultDatabaseBackupDir);
        }

        public bool DetermineProxyBypassLocals()
        {
            return Determine(this.serverSettings.GetProxyBypassLocals(), this.serverDefaultValues.DefaultProxyBypass);
        }

        public string DetermineProxyExceptions()
        {
            return Determine(this.serverSettings.GetProxyExceptions(), this.serverDefaultValues.DefaultProxyExceptions);
        }

        public string DetermineProxyHost()
        {
            return Determine(this.serverSettings.GetProxyHost(), this.serverDefaultValues.DefaultProxyHost);
        }

        /// <summary>
        /// Unlike the other settings, this uses no default value. null gives null, 0 gives null and
        /// 8080 gives 8080.
        /// </summary>
        public int? DetermineProxyPort()
        {
            int? returnValue = null;

            var proxyPort = this.serverSettings.GetProxyPort();
            if (proxyPort != null)
            {
                returnValue = (proxyPort != 0) ? proxyPort : null;
            }

            return returnValue;
        }

        public string DetermineProxyUsername()
        {
            return Determine(this.serverSettings.GetProxyUsername(), this.serverDefaultValues.DefaultProxyUsername);
        }

        public string DetermineProxyPassword()
        {
            return Determine(this.serverSettings.GetProxyPassword(), this.serverDefaultValues.DefaultProxyPassword);
        }

        public int DetermineProxyType()
        {
            return Determine(this.serverSettings.GetProxyType(), this.serverDefaultValues.DefaultProxyType);
        }

        public string DetermineServerFriendlyName()
        {
            return Determine(this.serverSettings.GetServerFriendlyName(), this.serverDefaultValues.DefaultFriendlyName);
        }

        /// <summary>
        /// Read from the incoming ports settings captured at construction rather than from the
        /// admin settings.
        /// </summary>
        public int DetermineServerPortNumber()
        {
            return this.incomingPortsSettings.MainHttpPort;
        }

        public bool DetermineUseMetadataExchange()
        {
            return Determine(this.serverSettings.GetUseMetadataExchange(), this.serverDefaultValues.DefaultUseMetadataExchange);
        }

        public bool DetermineUseSsl()
        {
            return Determine(this.serverSettings.GetUseSsl(), this.serverDefaultValues.DefaultUseSsl);
        }

        public bool DetermineUseWebServices()
        {
            return Determine(this.serverSettings.GetUseWebServices(), this.serverDefaultValues.DefaultUseWebServices);
        }

        /// <summary>
        /// The nullable stored port falls back to a non-nullable default, so the result is always a
        /// number.
        /// </summary>
        public int DetermineWebServicePort()
        {
            return this.serverSettings.GetWebServicePort() ?? this.serverDefaultValues.DefaultWebServicePort;
        }

        public int DetermineNumberOfParallelUpgradeFirmwareJobs()
        {
            return this.serverSettings.GetNumberOfParallelUpgradeJobs() ?? this.serverDefaultValues.FirmwareUpgradeBatchSize;
        }

        /// <summary>
        /// Only null falls back to the default; a stored empty string is returned as it is.
        /// </summary>
        private static string Determine(string value, string defaultValue)
        {
            return value ?? defaultValue;
        }

        /// <summary>
        /// Overload for nullable value types, so bool and int settings share the same fallback
        /// rule.
        /// </summary>
        private static T Determine<T>(T? value, T defaultValue) where T : struct
        {
            return value ?? defaultValue;
        }

        private readonly IIncomingPortsSettings incomingPortsSettings;
        
        /// <summary>
        /// Field initializers run before the constructor body, so both objects are fetched once
        /// when the instance is created.
        /// </summary>
        private readonly IServerAdminSettings serverSettings = SettingsService.Get<IServerAdminSettings>();
        private readonly IServerDefaultValues serverDefaultValues = SettingsService.Get<IServerDefaultValues>();
    }
}
