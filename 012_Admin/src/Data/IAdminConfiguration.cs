namespace Admin.Data
{
    public interface IAdminConfiguration
    {
        string ApplicationTitle { get; }

        /// <summary>
        /// The console helper that carries out service commands and saves settings.
        /// </summary>
        ConsoleConfiguration ConsoleConfiguration { get; }

        bool IsSupportingDeveloperApi { get; }

        string BackupNote { get; }
    }
}
