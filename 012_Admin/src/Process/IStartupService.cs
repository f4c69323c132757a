namespace Admin.Process
{
    public interface IStartupService
    {
        StartupConfiguration StartupOptions { get; }

        void AddStartupOptions(StartupConfiguration startupConfiguration);

        bool RestartAsAdministrator(StartupOption startCommand);
    }
}
